/*
 * Drives one card in the case-selection carousel. Init stores the case and derives the consumable
 * type from it. UpdateView extends the base story element and fills the title, covers, star
 * progress and the lock, unlock and play toggles, using settings and synchronous event queries.
 * While the card is enabled it redraws on every EvConsumableChanged. The owning window calls
 * OnScrollChanged on each scroll to scale and fade the card by its distance from the centre of
 * view.
 */
using System;
using Assets.Scripts.Gameplay;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Toggle;
using Assets.Scripts.UI.Windows.Common;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using Newtonsoft.Json.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Scripts.UI.Windows.SelectCase
{
    public class SelectCaseElement : UnlockStoryElement
    {
        public UnityEventBool toggleUnlockUI;
        public UnityEventBool togglePlayUI;

        public UnityEventBool isCaseLocked;
        public UnityEventBool isCaseNotLocked;

        public UnityEventString starsProgress;
        public UnityEventFloat starsProgressPercentage;

        public UnityEventString updateUnlockDescText;

        [NotNull] public CanvasGroup canvasGroup;
        [NotNull] public Image cover;
        [NotNull] public Image coverLocked;
        public AnimationCurve scrollScaleCurve;

        /// <summary>
        /// Cached in Awake; OnScrollChanged depends on it, so it must not run before Awake.
        /// </summary>
        private RectTransform rectTransform;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        public void Init(CaseId caseId)
        {
            this.caseId = caseId;
            // Uses the inherited chapterId as it stands at this point, since Init only sets the
            // case.
            type = ConsumableSettings.GetChapterConsumableType(caseId, chapterId);

            location = PlayerDataUpdateLocation.SelectCase;
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvConsumableChanged>(OnConsumableChanged);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvConsumableChanged>(OnConsumableChanged);
        }

        public void OnPlayButtonClick()
        {
            // EvReturnToCase is always sent. The location switch and unlock report below happen
            // only for a case other than the one already in progress.
            EventManager.Broadcast(new EvReturnToCase());


            var currentCaseId = EventManager.SyncBroadcast(new SyncCurrentChapter()).caseId;
            if (currentCaseId != caseId)
            {
                // Switches to this case at location index 0 and reports the case id narrowed to a
                // byte.
                EventManager.Broadcast(new EvSwitchLocation(caseId, 0));
                EventManager.Broadcast(new EvCaseUnlocked((byte) caseId));
            }
        }

        protected override void UpdateView()
        {
            base.UpdateView();

            var index = GameplaySettings.Instance.cases.IndexOf(x => x.id == caseId);
            // A case missing from settings keeps whatever the base view drew and skips everything
            // below.
            if (index == -1)
            {
                return;
            }

            var caseDesc = GameplaySettings.Instance.cases[index];

            // The title uses the 1-based position in the settings list, so the third configured
            // case shows 3.
            titleArgs.Invoke(new object[] { index + 1 });

            cover.sprite = caseDesc.cover;
            coverLocked.sprite = caseDesc.cover;


            var starStats =
                EventManager.SyncBroadcast(new SyncCaseStarsStats(caseId));
            starsProgress.Invoke($"{starStats.starsCount}/{GameplaySettings.starsCountInCase}");
            // With 6 of 15 stars this gives "6/15" and 0.4. A total of zero or less yields 0
            // rather than dividing by it.
            starsProgressPercentage.Invoke(GameplaySettings.starsCountInCase <= 0
                ? 0
                : (float) starStats.starsCount /
                  GameplaySettings.starsCountInCase
            );


            // Playable when the base-currency bundle id is 0, or when the player holds at least
            // one of the case's consumable.
            var available = bundleDescForBaseCurrency.bundleId == 0 || EventManager.SyncBroadcast(new SyncConsumable(caseDesc.type)).count > 0;
            var locked =
                EventManager.SyncBroadcast(new SyncFeatureIsLocked(caseDesc.type)).locked;

            isCaseLocked.Invoke(locked);
            isCaseNotLocked.Invoke(!locked);

            // The unlock UI shows only when the case is neither playable nor feature-locked. The
            // play UI follows availability alone.
            toggleUnlockUI.Invoke(!available && !locked);
            togglePlayUI.Invoke(available);

            // An empty id sends nothing, so the text from the last update stays.
            if (!string.IsNullOrEmpty(caseDesc.unlockDescriptionTextId))
            {
                updateUnlockDescText.Invoke(caseDesc.unlockDescriptionTextId);
            }
        }

        private void OnConsumableChanged(EvConsumableChanged ev)
        {
            UpdateView();
        }

        public void OnScrollChanged(float vecX, int i, int elementsCount)
        {
            // With a single element nothing is touched, which also avoids dividing by zero below.
            if (elementsCount > 1)
            {
                // Card i peaks at vecX = i·chunk and fades across the span from one chunk before
                // to one chunk after. For 5 cards chunk is 0.25, and card 2 spans 0.25 to 0.75.
                var chunk = 1 / (float) (elementsCount - 1);
                var chunkStart = (i - 1) * chunk;
                var chunkEnd = (i + 1) * chunk;

                var positionInChunk = Mathf.Clamp((vecX - chunkStart) / (chunkEnd - chunkStart), 0, 1);
                var scale = scrollScaleCurve.Evaluate(positionInChunk);

                rectTransform.localScale = new Vector3(scale, scale, 1);
                // Input is accepted only strictly inside the span (position between 0 and 1). For
                // card 2 above, vecX 0.5 gives position 0.5, full alpha and raycasts on.
                canvasGroup.blocksRaycasts = Mathf.Abs(positionInChunk - 0.5f) < 0.5f;
                // Cover alpha falls from 1 at the centre to 0.5 at the edges, while the group
                // alpha falls to 0. At vecX 0.375 the position is 0.25, the cover alpha 0.75 and
                // the group alpha 0.5.
                var color = new Color(1, 1, 1, Mathf.Clamp(1f - Mathf.Abs(positionInChunk - 0.5f), 0, 1));
                cover.color = color;
                coverLocked.color = color;
                canvasGroup.alpha = Mathf.Clamp(1f - Mathf.Abs(positionInChunk - 0.5f) / 0.5f, 0, 1);
            }
        }
    }
}
