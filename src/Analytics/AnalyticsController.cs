/*
 * Listens on the EventManager for gameplay, tutorial, unlock and in-app purchase events while the
 * component is enabled, and reports each one to analytics back ends: Unity Analytics custom
 * events, Fabric Answers and a singleton tracker. Subscriptions are added in OnEnable and removed
 * in OnDisable with the same handler references, so disabling the object stops all reporting. The
 * handlers are static and keep no state. Each one builds its own parameter dictionary from the
 * event and sends it, and most of them add Application.version.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows.SelectCase;
using Assets.Scripts.UI.Windows.UnlockChapter;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Diagnostics;
using Fabric.Answers;
using DaltavikGames.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;

namespace Assets.Scripts.Analytics
{

    public class AnalyticsController : MonoBehaviour
    {
        
        /// <summary>
        /// Every Subscribe here needs an Unsubscribe with the same handler in OnDisable. Otherwise
        /// the static handlers keep reporting after the controller is disabled or destroyed.
        /// </summary>
        private void OnEnable()
        {
            EventManager.Subscribe<EvPointInGame>(OnPointInGame);
            EventManager.Subscribe<EvLevelStarted>(OnLevelStarted);
            EventManager.Subscribe<EvLevelCompleted>(OnLevelCompleted);
            EventManager.Subscribe<EvConsumableAdded>(OnConsumableAdded);
            EventManager.Subscribe<EvConsumableSpent>(OnConsumableSpent);
            EventManager.Subscribe<EvTutorialStepActivated>(OnTutorialStepActivated);
            EventManager.Subscribe<EvChapterUnlocked>(OnChapterUnlocked);
            EventManager.Subscribe<EvCaseUnlocked>(OnCaseUnlocked);
            EventManager.Subscribe<EvIapPurchased>(OnIapPurchased);
            EventManager.Subscribe<EvIapFailed>(OnIapFailed);
            EventManager.Subscribe<EvIapRestored>(OnIapRestored);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvPointInGame>(OnPointInGame);
            EventManager.Unsubscribe<EvLevelStarted>(OnLevelStarted);
            EventManager.Unsubscribe<EvLevelCompleted>(OnLevelCompleted);
            EventManager.Unsubscribe<EvConsumableAdded>(OnConsumableAdded);
            EventManager.Unsubscribe<EvConsumableSpent>(OnConsumableSpent);
            EventManager.Unsubscribe<EvTutorialStepActivated>(OnTutorialStepActivated);
            EventManager.Unsubscribe<EvChapterUnlocked>(OnChapterUnlocked);
            EventManager.Unsubscribe<EvCaseUnlocked>(OnCaseUnlocked);
            EventManager.Unsubscribe<EvIapPurchased>(OnIapPurchased);
            EventManager.Unsubscribe<EvIapFailed>(OnIapFailed);
            EventManager.Unsubscribe<EvIapRestored>(OnIapRestored);
        }

        /// <summary>
        /// The point's name becomes the custom event name, so each point in game is a separate
        /// event. timeElap is Time.realtimeSinceStartup, which counts seconds since launch and is
        /// not affected by Time.timeScale.
        /// </summary>
        private static void OnPointInGame(EvPointInGame ev)
        {
            PointsInGame data = ev.point;
            LogUtils.LogInfo(data.pointInGame + " " + Time.realtimeSinceStartup);
            Dictionary<string, object> paramz = new Dictionary<string, object>
            {
                {"timeElap", Time.realtimeSinceStartup},
                { "pointInGame", ev.point.pointInGame}
            };
            // The same dictionary and event name go to both the singleton tracker and Unity
            // Analytics.
            Daltavik.Instance.SendCustomEvent(ev.point.name, paramz);
            UnityEngine.Analytics.Analytics.CustomEvent(ev.point.name, paramz);
        }

        private static void OnConsumableAdded(EvConsumableAdded ev)
        {
            string eventName = "ConsumableAdd";
            // The type is sent as its ToString text, while count, reason and location are passed
            // through unchanged.
            Dictionary<string, object> paramz = new Dictionary<string, object>
            {
                { "type", ev.type.ToString()},
                { "count", ev.count},
                { "reason", ev.reason},
                { "location", ev.location},
                { "version", Application.version},
            };
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, paramz);
        }

        private static void OnConsumableSpent(EvConsumableSpent ev)
        {
            string eventName = "ConsumableSpent";
            // Uses the same keys as OnConsumableAdded; only the event name differs.
            Dictionary<string, object> paramz = new Dictionary<string, object>
            {
                { "type", ev.type.ToString()},
                { "count", ev.count},
                { "reason", ev.reason},
                { "location", ev.location},
                { "version", Application.version},
            };
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, paramz);
        }

        private static void OnLevelStarted(EvLevelStarted ev)
        {
            // The tracker receives ToLevelIdString() and Answers receives ToLevelIdString(true),
            // so the two back ends can get different strings for the same level.
            Daltavik.Instance.TrackLevelStartEvent(ev.id.ToLevelIdString());
            Answers.LogLevelStart(ev.id.ToLevelIdString(true));
            
            string eventName = "LevelStarted";
            Dictionary<string, object> paramz = new Dictionary<string, object>
            {
                {"case", ev.id.CaseId},
                {"chapter", ev.id.ChapterId},
                {"index", ev.id.Index},
                { "version", Application.version},
            };
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, paramz);
        }

        private static void OnLevelCompleted(EvLevelCompleted ev)
        {
            // One dictionary serves both outcomes, and success is the inverse of ev.failed. For
            // example, failed true sends LevelFailed with success false and calls
            // TrackLevelFailedEvent.
            Dictionary<string, object> paramz = new Dictionary<string, object>
            {
                {"case", ev.id.CaseId},
                {"chapter", ev.id.ChapterId},
                {"index", ev.id.Index},
                {"stars", ev.stats.stars},
                {"score", ev.stats.score},
                {"timeSpendSec", ev.stats.timeSpendSec},
                {"success", !ev.failed},
                { "version", Application.version},
            };
            if (ev.failed)
            {
                Daltavik.Instance.TrackLevelFailedEvent(ev.id.ToLevelIdString(), ev.stats.score, ev.stats.stars, ev.stats.timeSpendSec);
                UnityEngine.Analytics.Analytics.CustomEvent("LevelFailed", paramz);
            }
            else
            {
                UnityEngine.Analytics.Analytics.CustomEvent("LevelCompleted", paramz);
                Daltavik.Instance.TrackLevelCompleteEvent(ev.id.ToLevelIdString(), ev.stats.score, ev.stats.stars, ev.stats.timeSpendSec);
            }
            
            // Answers gets a single level-end call for either outcome, and its success flag
            // carries the result.
            Answers.LogLevelEnd(ev.id.ToLevelIdString(true), ev.stats.score, !ev.failed);
        }

        private static void OnTutorialStepActivated(EvTutorialStepActivated ev)
        {
            // D3 zero-pads the step index to three digits, so step 7 gives tutorialStep_007. The
            // same text is logged and sent as a milestone.
            LogUtils.LogTracePurple($"tutorialStep_{ev.stepIndex:D3}");
            Daltavik.Instance.TrackMilestoneAchievedEvent($"tutorialStep_{ev.stepIndex:D3}");
            Dictionary<string, object> paramz = new Dictionary<string, object>
            {
                {"step", ev.stepIndex},
                { "version", Application.version},
            };
            UnityEngine.Analytics.Analytics.CustomEvent("TutorialStepActivated", paramz);
            // Unlike the other handlers, this one also sends its dictionary to Answers as a custom
            // event.
            Fabric.Answers.Answers.LogCustom("TutorialStepActivated", paramz);
        }

        private static void OnChapterUnlocked(EvChapterUnlocked ev)
        {
            // The D format writes both ids as plain decimal numbers, so case 2 chapter 5 gives
            // chapterUnlocked_2-5.
            Daltavik.Instance.TrackMilestoneAchievedEvent($"chapterUnlocked_{ev.caseId:D}-{ev.chapterId:D}");
        }
        
        private static void OnCaseUnlocked(EvCaseUnlocked ev)
        {
            Daltavik.Instance.TrackMilestoneAchievedEvent($"caseUnlocked_{ev.caseId:D}");
        }

        private static void OnIapPurchased(EvIapPurchased ev)
        {
            // The tracker gets the product id, the transaction id and the event's token. Answers
            // gets the localized price, ISO currency code, title and product id, with success
            // true.
            Daltavik.Instance.TrackIAPPurchasedEvent(ev.product.definition.id, ev.product.transactionID, ev.token);
            
            Answers.LogPurchase(ev.product.metadata.localizedPrice, ev.product.metadata.isoCurrencyCode, true, ev.product.metadata.localizedTitle, String.Empty, ev.product.definition.id);
        }

        private static void OnIapFailed(EvIapFailed ev)
        {
            Daltavik.Instance.TrackIAPFailedEvent(ev.error, ev.product.definition.id);
            // Mirrors the purchase report with success false, and the tracker also receives the
            // store's error.
            Answers.LogPurchase(ev.product.metadata.localizedPrice, ev.product.metadata.isoCurrencyCode, false, ev.product.metadata.localizedTitle,  String.Empty, ev.product.definition.id);
        }

        private static void OnIapRestored(EvIapRestored ev)
        {
            // Restores are reported only to the tracker, not to Answers or Unity Analytics.
            Daltavik.Instance.TrackIAPRestoredEvent(ev.skuId, ev.transactionId, ev.purchaseDate);
        }
    }
}
