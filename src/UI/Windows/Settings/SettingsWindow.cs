/*
 * When the window starts, this pushes the application version and the user id, fetched by a
 * synchronous query, into two string events, each with a fixed text label in front.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Settings
{
    public class SettingsWindow : Window
    {
        public UnityEventString updateDaltavikId;
        public UnityEventString updateVersion;

        protected override void Start()
        {
            // The base Start plays the open sound before the labels are filled.
            base.Start();

            updateVersion.Invoke("Version " + Application.version);
            updateDaltavikId.Invoke("UserId: " + EventManager.SyncBroadcast(new SyncUserID()).userId);
        }
    }
}
