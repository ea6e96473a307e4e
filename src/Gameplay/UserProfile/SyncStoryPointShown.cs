/*
 * Asks whether a story point id was shown; shown stays false unless a handler answers.
 */
using Assets.Scripts.Story;

namespace Assets.Scripts.Gameplay.UserProfile
{
	public class SyncStoryPointShown
	{
		public bool shown;
		public ElementId id;

		public SyncStoryPointShown (ElementId id)
		{
			this.id = id;
		}
	}
}
