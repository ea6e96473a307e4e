/*
 * Messages for the story line progress of one case chapter: a query for its state, and events that
 * carry a StoryLineState. AnimationStateSelector fills the query's keys from SyncCurrentChapter.
 */
using Assets.Scripts.Story;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Gameplay.UserProfile
{
	public class SyncStoryLineState
	{
		public readonly CaseId caseId;
		public readonly byte chapterId;
		public StoryLineState state;

		public SyncStoryLineState (CaseId caseId, byte chapterId)
		{
			this.caseId = caseId;
			this.chapterId = chapterId;
		}
	}

	public struct EvPromoteStoryLine
	{
		public StoryLineState state;

		public EvPromoteStoryLine (StoryLineState state)
		{
			this.state = state;
		}
	}

	public struct EvStoryLinePromoted
	{
		public StoryLineState state;

		public EvStoryLinePromoted (StoryLineState state)
		{
			this.state = state;
		}
	}
}
