/*
 * Event payload saying whether the game timer view should be shown.
 */
namespace Assets.Scripts.UI
{
	public struct EvToggleGameTimerView
	{
		public readonly bool enabled;

		public EvToggleGameTimerView(bool enabled)
		{
			this.enabled = enabled;
		}
	}
}
