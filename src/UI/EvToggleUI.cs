/*
 * Event asking one visibility group to show or hide. Animation skipping, sorting layer and hide
 * options are optional and default to false, null and null.
 */
namespace Assets.Scripts.UI
{
	public struct EvToggleUI
	{
		public UIVisibilityGroup visibilityGroup;
		public bool visible;
		public bool skipAnimation;
		public string sortingLayerName;
		public UIOption[] hideOptionsOrNull;

		public EvToggleUI(UIVisibilityGroup visibilityGroup, bool visible, bool skipAnimation = false, string sortingLayerName = null, UIOption[] hideOptionsOrNull = null)
		{
			this.visibilityGroup = visibilityGroup;
			this.visible = visible;
			this.sortingLayerName = sortingLayerName;
			this.skipAnimation = skipAnimation;
			this.hideOptionsOrNull = hideOptionsOrNull;
		}
	}
}
