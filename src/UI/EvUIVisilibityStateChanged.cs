/*
 * Event reporting that the listed visibility groups became hidden or visible.
 */
namespace Assets.Scripts.UI
{
	public struct EvUIVisilibityStateChanged
	{
		public UIVisibilityGroup[] groups;
		public bool hidden;

		public EvUIVisilibityStateChanged(UIVisibilityGroup[] groups, bool hidden)
		{
			this.groups = groups;
			this.hidden = hidden;
		}
	}

}
