// Stand-in for the DaltavikGames SDK's IAPManager type and Extensions.Facebook namespace, which src/ imports but never calls (own code).
namespace DaltavikGames.Unity
{
    public static class IAPManager
    {
    }
}

namespace DaltavikGames.Unity.Extensions.Facebook
{
    internal static class FacebookExtensions
    {
    }
}
