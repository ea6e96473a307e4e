/*
 * Display states of a location pin; None is 0 and the other states count up from 1.
 */
namespace Assets.Scripts.Gameplay.Location.Pin
{
    public enum PinState
    {
        None = 0,

        Locked,
        Unlocked,
        
        Unknown,

        /// <summary>
        /// pin is a door
        /// </summary>
        Door
    }
}
