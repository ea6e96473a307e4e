/*
 * An event struct with no fields, delivered by its type alone.
 */
namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views
{
    public struct EvFeatureUIInstantiated
    {
    }
}
