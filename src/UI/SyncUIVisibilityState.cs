/*
 * Query for a visibility group's state on a layer. The three flags start true, so they all read
 * true if no listener answers.
 */
namespace Assets.Scripts.UI
{
	public class SyncUIVisibilityState
	{
		public UIVisibilityGroup visibilityGroup;
		public string layerName;
		public UIOption[] hideOptionsOrNull;

		public bool allHidden = true;
		public bool allHiddenOrHiding = true;
		public bool allVisible = true;

		public SyncUIVisibilityState(UIVisibilityGroup visibilityGroup)
		{
			this.visibilityGroup = visibilityGroup;
		}
	}
}
