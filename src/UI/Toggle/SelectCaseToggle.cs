/*
 * Both handlers stay subscribed from Awake to OnDestroy, not only while enabled. The window
 * therefore still responds to the two events when this component or its GameObject is disabled.
 * Each handler sends a synchronous window request naming WindowID.SelectCase.
 */
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.UI.Toggle
{
    /// <summary>
    /// Opens the select-case window on EvToggleSelectCase and closes it on EvReturnToCase.
    /// </summary>
    public class SelectCaseToggle : MonoBehaviour
    {
        private void Awake()
        {
            EventManager.Subscribe<EvToggleSelectCase>(OnToggleSelectCase);
            EventManager.Subscribe<EvReturnToCase>(OnReturnToCase);
        }

        private void OnDestroy()
        {
            EventManager.Unsubscribe<EvToggleSelectCase>(OnToggleSelectCase);
            EventManager.Unsubscribe<EvReturnToCase>(OnReturnToCase);
        }

        private void OnToggleSelectCase(EvToggleSelectCase ev)
        {
            EventManager.SyncBroadcast(new SyncOpenWindow(WindowID.SelectCase));
        }

        private void OnReturnToCase(EvReturnToCase ev)
        {
            EventManager.SyncBroadcast(new SyncCloseWindow(WindowID.SelectCase));
        }
    }
}
