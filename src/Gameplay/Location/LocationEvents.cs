/*
 * Four event structs without fields; receivers tell them apart by type.
 */
namespace Assets.Scripts.Gameplay.Location
{
    public struct EvInitLocation
    {
    }

    public struct EvInitLocationObjects
    {
    }

    public struct EvEnableLocationObjects
    {
    }

    public struct EvLocationScrollChanged
    {
    }
}
