/*
 * Messages about where the player is and how chapters went. Each is keyed by a case id plus a
 * chapter id that fits in a byte (0 to 255). The Sync classes are queries whose counts and stats a
 * handler writes.
 */
using Assets.Scripts.Utils;

namespace Assets.Scripts.Gameplay.UserProfile
{
	public struct EvSwitchLocation
	{
		public readonly CaseId caseId;
		public readonly byte chapterId;

		public EvSwitchLocation (CaseId caseId, byte chapterId)
		{
			this.caseId = caseId;
			this.chapterId = chapterId;
		}
	}

	public class SyncCaseStarsStats
	{
		public readonly CaseId caseId;
		public int starsCount;

		public SyncCaseStarsStats(CaseId caseId)
		{
			this.caseId = caseId;
		}
	}

	public class SyncChapterStarsStats
	{
		public readonly CaseId caseId;
		public readonly byte chapterId;
		public int starsCount;
		/// <summary>
		/// Both counts stay 0 if no handler answers.
		/// </summary>
		public int starsMax;

		public SyncChapterStarsStats(CaseId caseId, byte chapterId)
		{
			this.caseId = caseId;
			this.chapterId = chapterId;
		}
	}

	public class SyncChapterStats
	{
		public readonly CaseId caseId;
		public readonly byte chapterId;
		public ChapterStats stats;
		
		public SyncChapterStats(CaseId caseId, byte chapterId)
		{
			this.caseId = caseId;
			this.chapterId = chapterId;
		}
	}
}
