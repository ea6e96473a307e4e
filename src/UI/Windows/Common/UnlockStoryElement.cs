/*
 * Purchase controller for unlocking a story chapter. If enough currency is held it buys the bundle
 * directly. Otherwise it opens the not-enough-keys window and passes it the shortfall.
 * MoveToLocation announces the location switch and then the unlock for the stored caseId and
 * chapterId.
 */
using Assets.Scripts.AnimationState;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows.UnlockChapter;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Assets.Scripts.UI.Windows.Common
{
    public class UnlockStoryElement : BundlePurchaseController
    {
        public UnityEventObjectsArray titleArgs;

        protected CaseId caseId;
        protected byte chapterId;
        
        public void TryUnlockChapter()
        {
            // Only the base-currency purchase is used here; a shortfall never goes through the
            // aux-currency path.
            if (MissingCurrencyCount == 0)
            {
                BuyBundle();
            }
            else
            {
                // The window opened by the sync broadcast may come back null. That case and a
                // missing component each log a warning and nothing more.
                var windowComponent = EventManager.SyncBroadcast(new SyncOpenWindow(WindowID.NotEnoughKeysWindow)).window;
                if (windowComponent != null)
                {
                    var notEnoughKeyWindowComponent = windowComponent.GetComponent<NotEnoughKeysWindow>();
                    if (notEnoughKeyWindowComponent != null)
                    {
                        notEnoughKeyWindowComponent.Init(MissingCurrencyCount);
                    }
                    else
                    {
                        Debug.LogWarning("NotEnoughtKeyWindow component not found");
                    }
                }
                else
                {
                    Debug.LogWarning("Window component not found for NotEnoughtKeyWindow");                    
                } 
            }
        }
        
        public void MoveToLocation()
        {            
            // The switch is broadcast before the unlock event.
            EventManager.Broadcast(new EvSwitchLocation(caseId, chapterId));
            EventManager.Broadcast(new EvChapterUnlocked(caseId, chapterId));
        }
    }
}
