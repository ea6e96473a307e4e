/*
 * Keeps at most one window from avaiableWindows open at a time and treats the array as a
 * left-to-right row, so windows slide in from the side that matches their position. Asking for a
 * different id first closes the current window, sliding away from the new one; asking for the
 * current id does nothing.
 */
using UnityEngine;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Enums;

namespace Assets.Scripts.UI
{
    public class WindowsToggleGroup : MonoBehaviour
    {
        public WindowID[] avaiableWindows;

        private Window currentWindow;

        [EnumAction(typeof(WindowID))]
        public void OpenWindow(int id)
        {
            var wID = (WindowID) id;

            var newIndex = System.Array.IndexOf(avaiableWindows, wID);
            // With nothing open, the middle index stands in for the current one; for five ids that
            // is 2, so ids at index 2 or higher open to the right.
            var currentIndex = currentWindow == null
                ? avaiableWindows.Length / 2
                : System.Array.IndexOf(avaiableWindows, currentWindow.id);

            var newWindowOpenDir = currentIndex <= newIndex ? Direction.Rigth : Direction.Left;

            if (currentWindow != null && currentWindow.id != wID)
            {
                // The old window closes in the opposite direction to the one the new window opens
                // from.
                currentWindow.Close(newWindowOpenDir != Direction.Left ? Direction.Left : Direction.Rigth);
                currentWindow = null;
            }

            if (currentWindow == null)
            {
                // Stays null if the manager did not open a window, for example when the id is
                // unknown or still in its stack.
                currentWindow = EventManager.SyncBroadcast(new SyncOpenWindow(wID)).window;
                currentWindow?.SetOpenDirection(newWindowOpenDir);
            }
        }

        public void CloseCurrent()
        {
            if (currentWindow != null)
            {
                var middleIndex = avaiableWindows.Length / 2;
                var currentIndex = System.Array.IndexOf(avaiableWindows, currentWindow.id);

                // Direction is judged against the middle of the row; currentWindow itself is not
                // cleared here.
                var newWindowOpenDir = middleIndex <= currentIndex ? Direction.Rigth : Direction.Left;
                currentWindow.Close(newWindowOpenDir);
            }
        }
    }
}
