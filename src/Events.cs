/*
 * Declares eleven event structs with no fields, so receivers react to the type alone.
 * PowerUpButton, for example, asks again for its cooldown when EvGameHUDEnabled arrives.
 */
namespace Assets.Scripts
{
    public struct EvUpdate
    {
    }

    public struct EvFixedUpdate
    {
    }

    public struct EvDaltavikSdkInitialized
    {
    }

    public struct EvApplicationControllerInitialized
    {
    }

    public struct EvLoadingCompleted
    {
    }

    public struct EvSwitchToGameMode
    {
    }

    public struct EvRestartLevel
    {
    }

    public struct EvSwitchToLocationSilently
    {
    }

    public struct EvLocationActivated
    {
    }

    public struct EvTopLocationHUDEnabled
    {
    }

    public struct EvGameHUDEnabled
    {
    }
}
