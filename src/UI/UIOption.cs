/*
 * Identifiers for HUD resource bars; None is 0.
 */
namespace Assets.Scripts.UI
{
    public enum UIOption
    {
        None = 0,

        StarsBar = 1,
        HeartsBar = 2,
        KeysBar = 3,
        CoinsBar = 4,

    }
}
