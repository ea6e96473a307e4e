/*
 * A fieldless event struct, identified by its type only.
 */
namespace Assets.Scripts.Gameplay.Core.Mechanics
{
    public struct EvMechanicControllerInstantiated
    {
    }
}
