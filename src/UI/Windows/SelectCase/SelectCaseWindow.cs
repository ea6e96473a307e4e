/*
 * Builds the case-selection carousel. Awake clones the template element once per configured case
 * under content, in settings order, and sizes the scroll indicator to that count. When the
 * ShowNextCaseInSelectCaseWindow flag is set, it starts the discrete scroll on the current case
 * and then clears the flag. Scroll changes are forwarded to every card with its index so each card
 * can scale and fade itself.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Scroll;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Scripts.UI.Windows.SelectCase {
    public class SelectCaseWindow : Window {
        [NotNull] public SelectCaseElement element;
        [NotNull] public RectTransform content;
        [NotNull] public ScrollRect scroll;

        [NotNull] public ScrollIndicatorController scrollInidicatorController;
        [NotNull] public DiscreteScrollController DiscreteScrollController;

        private SelectCaseElement[] elements;

        protected override void Awake() {
            base.Awake();
            var cases = GameplaySettings.Instance.cases;
            // The array index matches the case index in settings, and OnScrollChanged relies on
            // that order.
            elements = new SelectCaseElement[cases.Length];
            for (var i = 0; i < cases.Length; i++) {
                var element = Object.Instantiate(this.element, content.transform);
                element.Init(cases[i].id);
                elements[i] = element;
            }

            scrollInidicatorController.Init(cases.Length);

            var nextCase = EventManager.SyncBroadcast(new SyncGameFlag(GameFlag.ShowNextCaseInSelectCaseWindow)).value;
            if (nextCase) {
                CaseId curCaseId = EventManager.SyncBroadcast(new SyncCurrentChapter()).caseId;
                int index = System.Array.FindIndex(cases, x => x.id == curCaseId);
                if (index != -1) {
                    // The page is the array index plus one, so a current case at index 1 starts on
                    // page 2.
                    DiscreteScrollController.startingPage = index + 1;
                } else {
                    Debug.LogWarningFormat("Case not found {0}", curCaseId);
                }

                // Clearing the flag makes the jump happen only for the first window built after it
                // was set.
                EventManager.Broadcast(new EvSetupFlag(GameFlag.ShowNextCaseInSelectCaseWindow, false));
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            // Only nulls the array slots; the card objects themselves are not destroyed here.
            System.Array.Clear(elements, 0, elements.Length);
        }

        public void OnScrollChanged(Vector2 vec) {
            for (var i = 0; i < elements.Length; i++) {
                // Reads the horizontal position from the scroll rect itself rather than from vec,
                // and passes the card count so each card can work out its own span.
                elements[i].OnScrollChanged(scroll.normalizedPosition.x, i, elements.Length);
            }
        }
    }
}
