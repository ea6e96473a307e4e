/*
 * Opens, stacks and closes UI windows in response to EventManager events, creating each window as
 * a copy of a template from the windows list. Two lists track the copies: windowsStack holds
 * windows not yet closed, and windowsContainer holds every copy until it is destroyed, so a
 * closing window stays in the container until its destroy event arrives. Opening gives each window
 * a sorting order two above the previous one so the fader can sit between them, and it may change
 * the HUD after saving its prior state on the window. When a window is destroyed, that saved state
 * passes to the window above it or is restored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Diagnostics;
using Assets.Scripts.Gameplay.Core;

namespace Assets.Scripts.UI.Windows
{
    public class WindowsManager : MonoBehaviour
    {
        /// <summary>
        /// Templates looked up by id; OnSyncOpenWindow instantiates a copy and never changes the
        /// template itself.
        /// </summary>
        public List<Window> windows;

        private bool isGameMode = false;
        /// <summary>
        /// Windows that are open and not yet closed, in opening order; the last entry is what
        /// Escape closes, and ValidateFaderView searches it from the top.
        /// </summary>
        private readonly List<Window> windowsStack = new List<Window>();
        /// <summary>
        /// Every window from opening until destruction, in opening order; it drives sorting order,
        /// the empty-queue state, is-opened queries and the hand-over of saved HUD state.
        /// </summary>
        private readonly List<Window> windowsContainer = new List<Window>();

        /// <summary>
        /// Each subscription here must be matched by an unsubscribe in OnDestroy; the two
        /// OnCloseWindow overloads are told apart by their event type.
        /// </summary>
        public void Awake()
        {
            EventManager.Subscribe<SyncOpenWindow>(OnSyncOpenWindow);
            EventManager.Subscribe<SyncCloseWindow>(OnCloseWindow);
            EventManager.Subscribe<EvWindowClosed>(OnWindowClosed);
            EventManager.Subscribe<EvWindowDestroyed>(OnWindowDestroyed);
            EventManager.Subscribe<SyncWindowsQueueState>(OnSyncWindowsQueueState);
            EventManager.Subscribe<SyncIsWindowOpened>(OnSyncIsWindowOpened);
            EventManager.Subscribe<EvCloseWindow>(OnCloseWindow);
            EventManager.Subscribe<EvButtonUp>(OnButtonUp);
            EventManager.Subscribe<SyncIsCurrentWindowHandleButtonBack>(OnSyncIsCurrentWindowHandleButtonBack);
        }

        public void OnDestroy()
        {
            EventManager.Unsubscribe<SyncOpenWindow>(OnSyncOpenWindow);
            EventManager.Unsubscribe<SyncCloseWindow>(OnCloseWindow);
            EventManager.Unsubscribe<EvWindowClosed>(OnWindowClosed);
            EventManager.Unsubscribe<EvWindowDestroyed>(OnWindowDestroyed);
            EventManager.Unsubscribe<SyncWindowsQueueState>(OnSyncWindowsQueueState);
            EventManager.Unsubscribe<SyncIsWindowOpened>(OnSyncIsWindowOpened);
            EventManager.Unsubscribe<EvCloseWindow>(OnCloseWindow);
            EventManager.Unsubscribe<EvButtonUp>(OnButtonUp);
            EventManager.Unsubscribe<SyncIsCurrentWindowHandleButtonBack>(OnSyncIsCurrentWindowHandleButtonBack);
            // Clearing the lists only drops the references; the window objects are neither closed
            // nor destroyed here.
            windowsContainer.Clear();
            windowsStack.Clear();
        }

        /// <summary>
        /// Checks the newest window in the container, which may already be closing; when no windows
        /// exist, ev.success keeps whatever value the sender gave it.
        /// </summary>
        private void OnSyncIsCurrentWindowHandleButtonBack(SyncIsCurrentWindowHandleButtonBack ev)
        {
            if (windowsContainer.Count > 0)
            {
                ev.success = windowsContainer[windowsContainer.Count - 1].canBeClosedByButtonBack;
            }
        }

        private void OnButtonUp(EvButtonUp ev)
        {
            if (ev.code == KeyCode.Escape)
            {
                // Listeners can add window ids to the list; only the first id is used, and having
                // more than one is logged as a warning.
                var syncNeedOpenWindowOnBackButton = EventManager.SyncBroadcast(new SyncNeedOpenWindowOnBackButton());

                if (syncNeedOpenWindowOnBackButton.list.Count > 1)
                {
                    Debug.LogWarningFormat("Unambiguous window to open by back button windows count: {0}", syncNeedOpenWindowOnBackButton.list.Count);
                }

                // The requested window is opened only if no copy of it exists yet; otherwise the
                // top stack window is closed, but only if it accepts the back button and is
                // Opened.
                if (syncNeedOpenWindowOnBackButton.list.Count > 0
                    && !windowsContainer.Exists(x => x.id == syncNeedOpenWindowOnBackButton.list[0]))
                {
                    EventManager.SyncBroadcast(new SyncOpenWindow(syncNeedOpenWindowOnBackButton.list[0]));
                }
                else if ((windowsStack.Count > 0) && (windowsStack[windowsStack.Count - 1].canBeClosedByButtonBack) && (windowsStack[windowsStack.Count - 1].Opened))
                {
                    windowsStack[windowsStack.Count - 1].CloseWithBackwardActions();
                }
            }
        }

        private void OnCloseWindow(EvCloseWindow ev)
        {
            // Only the first open copy with this id is closed; ids that are not in the stack are
            // ignored.
            var i = windowsStack.FindIndex(x => x.id == ev.id);
            if (i != -1) {
                windowsStack[i].Close();
            }
        }

        private void OnSyncIsWindowOpened(SyncIsWindowOpened ev)
        {
            // Checks the container, so a window that is closing but not yet destroyed still counts
            // as opened.
            ev.opened = windowsContainer.Exists(x => x.id == ev.id);
        }

        private void OnSyncWindowsQueueState(SyncWindowsQueueState ev)
        {
            // The queue counts as empty only once every window has been destroyed, not merely
            // closed.
            ev.isEmpty = windowsContainer.Count == 0;
        }

        private void OnSyncOpenWindow(SyncOpenWindow ev)
        {
            // Duplicate guard: an id already in the stack is not opened again, and ev.window is
            // left unset. A copy that is closing is no longer in the stack, so it does not block a
            // new one.
            if (windowsStack.Exists(x => x.id == ev.id)) return;

            var i = windows.FindIndex(x => x.id == ev.id);
            if (i != -1)
            {
                // Read before the new window is added, so this is the previous newest window,
                // possibly one that is still closing.
                var lastWindow = windowsContainer.LastOrDefault();
                var w = Instantiate(windows[i]);
                windowsContainer.Add(w);
                windowsStack.Add(w);
                // Example: the first window gets 2, the next 4, then 6; a fader at order minus one
                // (1, 3, 5) then sits just below its window and above the ones beneath.
                w.SortingOrder = lastWindow == null ? 2 : lastWindow.SortingOrder + 2;
                ev.window = w;

                // Sent on every successful open, even when the queue was already non-empty.
                EventManager.Broadcast(new EvWindowsQueueStateChanged(false));

                // Runs after the window is registered but before the fader is shown, so the HUD
                // state is saved before this window changes it.
                InitHUD(w);

                if (w.requireFader)
                {
                    EventManager.Broadcast(new EvToggleWindowsFader(true, w.SortingOrder - 1, w.SortingLayerId));
                }
            }
            else
            {
                // For an unknown id nothing is created and ev.window stays unset.
                Debug.LogWarningFormat("Window not found. Id :{0}", ev.id);
            }
        }


        private void OnCloseWindow(SyncCloseWindow ev)
        {
            // The closed window is returned in ev.window; if no open window has this id, nothing
            // happens.
            Window w = windowsStack.FirstOrDefault(x => x.id == ev.id);
            if (w != null)
            {
                w.Close();
                ev.window = w;
            }
        }

        private void OnWindowDestroyed(EvWindowDestroyed ev)
        {
            // Also removes the window from the stack, because a window can be destroyed without
            // first sending EvWindowClosed.
            var i = windowsStack.IndexOf(ev.window);
            if (i != -1) windowsStack.RemoveAt(i);

            var j = windowsContainer.IndexOf(ev.window);
            if (j != -1)
            {
                windowsContainer.RemoveAt(j);
                // Example: A, B and C are open and B saved the HUD state. If B is destroyed while
                // C remains, windowsContainer[j] is now C, and C takes B's saved state, so the HUD
                // from before B is restored when C goes. If B was the last window, j equals the
                // new count and the HUD is restored now.
                if (ev.window.prevHUDStateOrNull != null)
                {
                    //Последнее окно - вернуть все как есть
                    if (j == windowsContainer.Count)
                    {
                        RevertHUD(ev.window);
                    }
                    //Есть окна выше. Передать им свою запись
                    else
                    {
                        windowsContainer[j].prevHUDStateOrNull = ev.window.prevHUDStateOrNull;
                    }
                }

                if (windowsContainer.Count == 0)
                {
                    // Sent only when the last window is destroyed, matching the false sent on each
                    // open.
                    EventManager.Broadcast(new EvWindowsQueueStateChanged(true));
                }
            }
            else
            {
                Debug.LogWarningFormat("Unknown window destroyed {0}", ev.window.id);
            }
        }

        /// <summary>
        /// Moves the fader below the topmost window in the stack that requires one, or hides it
        /// with zeroed order and layer if none does. It is called only after a close, because
        /// opening places the fader directly.
        /// </summary>
        private void ValidateFaderView()
        {
            bool faderHandled = false;

            for (int i = windowsStack.Count - 1; i >= 0; i--)
            {
                if (windowsStack[i].requireFader)
                {
                    LogUtils.LogError("Toggle fader for " + windowsStack[i].id);
                    EventManager.Broadcast(new EvToggleWindowsFader(true, windowsStack[i].SortingOrder - 1, windowsStack[i].SortingLayerId));
                    faderHandled = true;
                    break;
                }
            }

            if (!faderHandled)
            {
                EventManager.Broadcast(new EvToggleWindowsFader(false, 0, 0));
            }
        }

        /// <summary>
        /// Closing only removes the window from the stack; it stays in the container until
        /// OnWindowDestroyed.
        /// </summary>
        private void OnWindowClosed(EvWindowClosed ev)
        {
            LogUtils.LogTraceGreen(string.Format("Close window {0}", ev.window.id));

            var i = windowsStack.IndexOf(ev.window);
            if (i != -1)
            {
                windowsStack.RemoveAt(i);

                ValidateFaderView();
            }
            else
            {
                Debug.LogWarningFormat("Unknown window closed {0}", ev.window.id);
            }
        }

        /// <summary>
        /// Does nothing for windows whose top and bottom HUD actions are both None. Otherwise it
        /// saves the visibility of three HUD groups (visible means not all hidden or hiding),
        /// always hides the game HUD, and shows or hides the top and bottom groups on the windows
        /// HUD layer. Only the top group receives the window's hideOptions.
        /// </summary>
        private static void InitHUD(Window window)
        {
            if ((window.locationTopHUDAction != ToggleUIAction.None) || (window.locationBottomHUDAction != ToggleUIAction.None))
            {
                var prevTopHUDState = EventManager.SyncBroadcast(new SyncUIVisibilityState(UIVisibilityGroup.LocationHUDTop));
                var prevBottomHUDState = EventManager.SyncBroadcast(new SyncUIVisibilityState(UIVisibilityGroup.LocationHUDBottom));
                var prevGameHUDState = EventManager.SyncBroadcast(new SyncUIVisibilityState(UIVisibilityGroup.GameHUD));
                window.prevHUDStateOrNull = new HUDState(!prevTopHUDState.allHiddenOrHiding,
                    prevTopHUDState.layerName, prevTopHUDState.hideOptionsOrNull,
                    !prevBottomHUDState.allHiddenOrHiding,
                    prevBottomHUDState.layerName, !prevGameHUDState.allHiddenOrHiding);

                EventManager.Broadcast(new EvToggleUI(UIVisibilityGroup.GameHUD, false));

                if (window.locationTopHUDAction != ToggleUIAction.None)
                {
                    EventManager.Broadcast(new EvToggleUI(UIVisibilityGroup.LocationHUDTop,
                            window.locationTopHUDAction == ToggleUIAction.Show,
                            false,
                            GameplaySettings.layerWindowsHUDName,
                            window.hideOptions)
                        );
                }

                if (window.locationBottomHUDAction != ToggleUIAction.None)
                {
                    EventManager.Broadcast(new EvToggleUI(UIVisibilityGroup.LocationHUDBottom,
                            window.locationBottomHUDAction == ToggleUIAction.Show,
                            false,
                            GameplaySettings.layerWindowsHUDName)
                        );
                }
            }
        }

        /// <summary>
        /// Restores all three groups from the saved state, including the saved layer names and the
        /// top group's hide options; a window with no saved state changes nothing.
        /// </summary>
        private static void RevertHUD(Window window)
        {
            //Показываем только те вещи что были видны до окна
            if (window.prevHUDStateOrNull != null)
            {
                EventManager.Broadcast(new EvToggleUI(UIVisibilityGroup.LocationHUDTop, 
                        window.prevHUDStateOrNull.locationTopHUDVisible,
                        false,
                        window.prevHUDStateOrNull.locationTopHUDLayerName,
                        window.prevHUDStateOrNull.locationTopHUDHideOptions)
                    );
                EventManager.Broadcast(new EvToggleUI(UIVisibilityGroup.LocationHUDBottom,
                        window.prevHUDStateOrNull.locationBottomHUDVisible,
                        false,
                        window.prevHUDStateOrNull.locationBottomHUDLayerName)
                    );
                EventManager.Broadcast(new EvToggleUI(UIVisibilityGroup.GameHUD,
                        window.prevHUDStateOrNull.gameHUDVisible)
                    );
            }
        }
    }
}
