/*
 * Declares an empty struct with no fields, so only its type carries meaning.
 */
namespace Assets.Scripts.Utils.RemoteLogger
{
    public struct EvToggleRemoteStatistics
    {
    }
}
