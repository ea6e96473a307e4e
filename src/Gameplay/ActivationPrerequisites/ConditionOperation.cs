/*
 * Logical operators used to combine or negate activation prerequisite conditions.
 */
namespace Assets.Scripts.Gameplay.ActivationPrerequisites
{
    public enum ConditionOperation
    {
        Or,
        And,
        Not
    }
}
