/*
 * Listens for the error-window event while enabled. It can turn an error code into localized text
 * by finding the first entry in messages with that code and passing its text id to Applanga.
 */
using System;
using ApplangaSDK.Unity;
using UnityEngine;

namespace Assets.Scripts.Utils.Diagnostics
{
    public class ErrorHandler : MonoBehaviour
    {
        public ErrorMessage[] messages;

        private void OnEnable()
        {
            EventManager.Subscribe<EvShowErrorWindow>(OnShowErrorWindow);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvShowErrorWindow>(OnShowErrorWindow);
        }

        private void OnShowErrorWindow(EvShowErrorWindow ev)
        {
        }


        private string GetErrorMessage(ErrorCode code)
        {
            ErrorMessage message = Array.Find(messages, x => x.code == code);
            Debug.LogError($"{message.code} {message.textId}");
            // An empty text id returns "Unknown error" without calling Applanga; the same text is
            // also passed to Applanga as its default.
            return string.IsNullOrEmpty(message.textId) ? "Unknown error" : Applanga.GetString(message.textId, "Unknown error");
        }
    }
}
