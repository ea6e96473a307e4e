/*
 * A fieldless event struct; nothing travels but its type.
 */
namespace Assets.Scripts.Localization
{
	public struct EvLocaleChanged
	{
	}
}
