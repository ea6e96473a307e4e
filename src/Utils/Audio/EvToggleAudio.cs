/*
 * Two fieldless event structs, each identified by its type alone.
 */
namespace Assets.Scripts.Utils.Audio
{
    public struct EvToggleMusic
    {
    }

    public struct EvToggleSound
    {
    }
}
