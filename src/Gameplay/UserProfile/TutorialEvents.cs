/*
 * An event that carries a tutorial step index, and a query that a handler fills with the current
 * index.
 */
namespace Assets.Scripts.Gameplay.UserProfile
{
	public struct EvPromoteTutorialStep
	{
		public int stepIndex;

		public EvPromoteTutorialStep (int stepIndex)
		{
			this.stepIndex = stepIndex;
		}
	}

	public class SyncTutorialStep
	{
		public int stepIndex;
	}
}
