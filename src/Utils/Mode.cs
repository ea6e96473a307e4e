/*
 * Global modes that lock player input or the back button, or mark that field choreography is
 * playing.
 */
namespace Assets.Scripts.Utils
{
    public enum Mode
    {
        None = 0,

        PlayerInputLocked = 1, // passive state for all features this mode was introduced for 
        ButtonBackLocked = 2,

        FieldChoreograpyPlaying = 3
    }
}
