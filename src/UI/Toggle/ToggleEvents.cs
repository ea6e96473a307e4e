/*
 * Two empty event structs that SelectCaseToggle handles by type alone.
 */
namespace Assets.Scripts.UI.Toggle
{
    public struct EvToggleSelectCase
    {
    }

    public struct EvReturnToCase
    {
    }
}
