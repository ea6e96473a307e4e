/*
 * A data-free event struct; only its type is sent.
 */
namespace Assets.Scripts.Gameplay.LifeSystem
{
    public struct EvInitLifeSystem
    {
    }
}
