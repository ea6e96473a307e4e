/*
 * An event struct with no fields; its type is the whole message.
 */
namespace Assets.Scripts.Gameplay.ActivationPrerequisites
{
    public struct EvGameControllerInitialized
    {
    }
}
