/*
 * Declares the event that carries an unlocked chapter, identified by case and byte chapter id. It
 * also defines an unlockable story element for one chapter. Init stores the case and chapter and
 * derives the chapter's consumable type. UpdateView adds a 1-based chapter title and picks the
 * chapter cover from the case's cover list.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Toggle;
using Assets.Scripts.UI.Windows.Common;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows.UnlockChapter {
    public struct EvChapterUnlocked {
        public readonly CaseId caseId;
        public readonly byte chapterId;

        public EvChapterUnlocked(CaseId caseId, byte chapterId) {
            this.caseId = caseId;
            this.chapterId = chapterId;
        }
    }

    public class UnlockChapter : UnlockStoryElement {
        [NotNull] public Image cover;

        public void Init(CaseId caseId, byte chapterId) {
            this.caseId = caseId;
            this.chapterId = chapterId;

            type = ConsumableSettings.GetChapterConsumableType(caseId, chapterId);
        }

        protected override void UpdateView() {
            base.UpdateView();

            // Chapter 0 is shown as 1.
            titleArgs.Invoke(new object[] { chapterId + 1 });

            var index =
                System.Array.FindIndex(GameplaySettings.Instance.cases, x => x.id == caseId);
            if (index != -1) {
                var caseDesc = GameplaySettings.Instance.cases[index];
                // Covers are offset by one: chapter 1 uses the first cover. Chapter 0, or any
                // chapter past the end of the list, keeps the current sprite.
                if (chapterId - 1 >= 0 && chapterId - 1 < caseDesc.chapterCovers.Length) {
                    cover.sprite = caseDesc.chapterCovers[chapterId - 1];
                }
            }
        }
    }
}
