/*
 * Reason codes tagging a power-up event: None, NoMoves or Complete.
 */
namespace Assets.Scripts.Gameplay.Core.Field
{
    public enum PowerUpReason
    {
        None,
        NoMoves,
        Complete,
    }
}
