/*
 * Controls one marker on the location map, which is either a level entry or a door to another
 * chapter or case. Once active, it listens for cheat, toggle, sync and update events. UpdateState
 * builds the level's id and its index within the case, then UpdatePinState reads the level's
 * stats, turns them into a PinState and passes that to the PinView child along with the stars, the
 * tail and the label number. A touch on a level pin opens the pre-level window if the level is
 * unlocked. A touch on a door either switches location or opens the case-select or chapter-unlock
 * window. The view is created in Awake, so it exists before any state update reaches it.
 */
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Toggle;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.PreLevelWindow;
using Assets.Scripts.UI.Windows.UnlockChapter;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location.Pin
{
    public class Pin : InitializedByEvent<EvInitLocationObjects>
    {
        public PinType type;

        [Header("Level index(zero-based)")]
        public int levelIndex = -1;

        [Header("Tail type")]
        public TailType selectedTailType;

        public GameObject pinViewPrefab;

        /// <summary>
        /// Set only for Level pins, in UpdateState. Door pins keep the default value.
        /// </summary>
        private ElementId levelId;

        /// <summary>
        /// Position of the level counted across the whole case. Outside the editor this is the
        /// number shown on the pin's label.
        /// </summary>
        private int levelIndexInCase;
        private int levelStars;

        // System
        private PinView view;
        /// <summary>
        /// Last computed state. OnSyncPin reports it and OnLevelPinTouch checks it to decide
        /// whether a touch opens the level.
        /// </summary>
        private PinState state;

        private void Awake()
        {
            // Passing false as the second argument keeps the prefab's local transform, so the view
            // sits relative to the pin.
            view = Instantiate(pinViewPrefab).GetComponent<PinView>();
            view.gameObject.transform.SetParent(transform, false);
        }

        protected override void BecomeActive()
        {
            // Every subscription here has a matching unsubscribe in BecomeInactive, so an inactive
            // pin receives none of these events.
            EventManager.Subscribe<EvCheatsChanged>(OnCheatsChanged);
            EventManager.Subscribe<EvTogglePins>(OnTogglePins);
            EventManager.Subscribe<SyncPin>(OnSyncPin);
            EventManager.Subscribe<EvUpdatePin>(OnUpdatePin);
        }

        protected override void BecomeInactive()
        {
            EventManager.Unsubscribe<EvCheatsChanged>(OnCheatsChanged);
            EventManager.Unsubscribe<EvTogglePins>(OnTogglePins);
            EventManager.Unsubscribe<SyncPin>(OnSyncPin);
            EventManager.Unsubscribe<EvUpdatePin>(OnUpdatePin);
        }

        protected override void UpdateState()
        {
            if (type == PinType.Level)
            {
                // The id must be built before UpdatePinState runs, because the stats query below
                // looks the level up by levelId.
                var chapter = EventManager.SyncBroadcast(new SyncCurrentChapter());
                levelId = new ElementId(chapter.caseId, chapter.chapterId, (byte)levelIndex, StoryPointType.None);
                levelIndexInCase =
                    EventManager.SyncBroadcast(new SyncLevelIndexInCase(levelId)).levelIndexInCase;
            }

            UpdatePinState();
        }

        private void OnCheatsChanged(EvCheatsChanged ev)
        {
            if (type == PinType.Level)
            {
                UpdatePinState();
            }
        }

        private void UpdatePinState()
        {
            if (type == PinType.Level)
            {
                // Unknown is checked before locked, so a level reported as both unknown and locked
                // shows as Unknown.
                var syncLevelState = EventManager.SyncBroadcast(new SyncLevelStats(levelId));
                levelStars = syncLevelState.levelStats.stars;
                if (syncLevelState.unknown)
                {
                    state = PinState.Unknown;
                }
                else if (syncLevelState.locked)
                {
                    state = PinState.Locked;
                }
                else
                {
                    state = PinState.Unlocked;
                }
            }
            else if (type == PinType.DoorNext || type == PinType.DoorPrevious || type == PinType.DoorToNextCase)
            {
                // Door pins never query stats, so levelStars keeps its default of 0 and no stars
                // are shown.
                state = PinState.Door;
            }

            // The editor shows the raw chapter index and builds show the case-wide index. PinView
            // adds one for display.
            view.UpdateView(type, state, levelStars, selectedTailType, Application.isEditor ? levelIndex : levelIndexInCase);
        }

        private void OnSyncPin(SyncPin ev)
        {
            // SyncPin works as a query. The pin whose index matches writes itself and its state
            // into the event. If no pin matches, the fields keep whatever the sender set.
            if (ev.levelIndex == levelIndex)
            {
                ev.pin = this;
                ev.state = state;
            }
        }

        private void OnUpdatePin(EvUpdatePin ev)
        {
            // Only the pin with the matching index refreshes. All others ignore the event.
            if (ev.levelIndex == levelIndex)
            {
                UpdatePinState();
            }
        }

        private void OnTogglePins(EvTogglePins ev)
        {
            view.gameObject.SetActive(ev.enabled);
        }

        public void OnTouch()
        {
            // Sent for every touch, before the type-specific handling, including touches on locked
            // levels.
            EventManager.Broadcast(new EvPinTouched());
            switch (type)
            {
                case PinType.Level:
                    OnLevelPinTouch();
                    break;
                case PinType.DoorToNextCase:
                    // The flag is set before the toggle so it is already in place when the
                    // select-case window opens.
                    EventManager.Broadcast(new EvSetupFlag(GameFlag.ShowNextCaseInSelectCaseWindow, true));
                    EventManager.Broadcast(new EvToggleSelectCase());
                    break;
                case PinType.DoorNext:
                    var chapter = EventManager.SyncBroadcast(new SyncCurrentChapter());
                    // For example, chapter 2 leads to chapter 3. A count above zero for that
                    // chapter's consumable means the player may enter it.
                    var nextChapterId = (byte)(chapter.chapterId + 1);
                    var nextConsumableType = ConsumableSettings.GetChapterConsumableType(chapter.caseId, nextChapterId);
                    var chapterStatus = EventManager.SyncBroadcast(new SyncConsumable(nextConsumableType));
                    if (chapterStatus.count > 0)
                    {
                        EventManager.Broadcast(new EvSwitchLocation(chapter.caseId, nextChapterId));
                    }
                    else
                    {
                        // Without the consumable, the unlock window opens for the next chapter. If
                        // no window comes back, nothing else happens.
                        var unlockWindow = EventManager.SyncBroadcast(new SyncOpenWindow(WindowID.UnlockChapter)).window;
                        if (unlockWindow != null)
                        {
                            var chap = EventManager.SyncBroadcast(new SyncCurrentChapter());
                            unlockWindow.GetComponent<UnlockChapter>().Init(chap.caseId, (byte)(chap.chapterId + 1));
                        }
                    }

                    break;
                case PinType.DoorPrevious:
                    var currentLocation = EventManager.SyncBroadcast(new SyncCurrentChapter());
                    // Steps back one chapter within the same case.
                    EventManager.Broadcast(new EvSwitchLocation(currentLocation.caseId,
                        (byte)(currentLocation.chapterId - 1)));
                    break;
                default:
                    Debug.LogWarningFormat("Unknown pin type {0}", type);
                    break;
            }
        }

        private void OnLevelPinTouch()
        {
            // Unknown and Locked levels both only play the locked sound and open nothing.
            if (state != PinState.Unlocked)
            {
                EventManager.Broadcast(
                    new EvPlaySound(Sound.LevelPinLocked));
                return;
            }

            EventManager.Broadcast(
                new EvPlaySound(Sound.LevelPinActive));

            // The window is opened first and then initialised with this level's id. If no window
            // is returned, only a warning is logged.
            var prelevel = EventManager.SyncBroadcast(new SyncOpenWindow(WindowID.PreLevel)).window;

            if (prelevel != null)
            {
                prelevel.GetComponent<PreLevelWindow>().Init(levelId);
            }
            else
            {
                Debug.LogWarning("Prelevel window not found");
            }
        }

        /// <summary>
        /// Forwarded to the view's animator. PinsTouchHandler sets it while the pin is held.
        /// </summary>
        public bool Touched
        {
            set { view.Touched = value; }
        }
        
        private void OnDrawGizmos()
        {
            // Editor-only icons. The tail icon is offset 0.665 units horizontally and 0.325 units
            // vertically toward its corner, and the background icon is drawn at the pin's centre.
            switch (selectedTailType)
            {
                case TailType.TopLeft:
                    Gizmos.DrawIcon(transform.position + new Vector3(-0.665f, 0.325f), "pin_tail_tl.png");
                    break;
                case TailType.BottomLeft:
                    Gizmos.DrawIcon(transform.position + new Vector3(-0.665f, -0.325f), "pin_tail_bl.png");
                    break;
                case TailType.TopRight:
                    Gizmos.DrawIcon(transform.position + new Vector3(0.665f, 0.325f), "pin_tail_tr.png");
                    break;
                case TailType.BottomRight:
                    Gizmos.DrawIcon(transform.position + new Vector3(0.665f, -0.325f), "pin_tail_br.png");
                    break;
            }

            Gizmos.DrawIcon(transform.position, "pin_bg.png");
        }
    }
}
