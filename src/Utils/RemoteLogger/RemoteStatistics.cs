/*
 * Records gameplay events during a level as numbered query-string records and sends them in
 * batches as web requests, one at a time. Whether it records is kept in PlayerPrefs and flipped by
 * a toggle event, which subscribes to or unsubscribes from the gameplay events. A level start
 * resets the numbering and creates the timer that stamps every later record with elapsed time.
 * That timer's callback also polls the single in-flight request and starts the next queued one.
 * Level completion flushes the last records and disposes the timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.Score;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils.Timers;
using UnityEngine;

namespace Assets.Scripts.Utils.RemoteLogger
{
    public class RemoteStatistics : MonoBehaviour
    {
        #region Editor
        /// <summary>
        /// Number of records gathered before a batch is queued; only start and match records wait
        /// for this threshold, every other event forces a send at once.
        /// </summary>
        public int maxLogsPerRequest;
        public string googleScriptUrl;
        #endregion

        /// <summary>
        /// Mirrors the "remoteLogger" preference and decides whether the gameplay events are
        /// currently subscribed.
        /// </summary>
        private bool loggerEnabled;
        /// <summary>
        /// Records not yet queued, each already starting with '&amp;'; emptied whenever a request
        /// is built from it.
        /// </summary>
        private string logs = string.Empty;
        /// <summary>
        /// Number given to the next record; startIndex is the number of the first record held in
        /// logs, sent so the receiver can place the batch.
        /// </summary>
        private int index = 1;
        private int startIndex = 1;
        private readonly Queue<string> requests = new Queue<string>();
        private DateTime levelStartTime;
        /// <summary>
        /// Created at level start and when recording is switched on; its ElapsedTime stamps each
        /// record and its callback drives OnUpdate.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// The request in flight; null means no request is running.
        /// </summary>
        private WWW www;

        private void OnEnable ()
        {
            // GetInt yields 0 for a missing key, so recording is off until it has been switched on
            // once.
            loggerEnabled = PlayerPrefs.GetInt("remoteLogger") != 0;
            // The toggle subscription does not depend on the current state, so the event can
            // switch recording on as well as off.
            EventManager.Subscribe<EvToggleRemoteStatistics>(OnToggleRemoteStatistics);
            if (loggerEnabled)
            {
                Debug.LogWarning("Remote logger Enabled");
                SubscribeToEvents();
            }
        }

        private void OnDisable ()
        {
            EventManager.Unsubscribe<EvToggleRemoteStatistics>(OnToggleRemoteStatistics);
            // Unsubscribes only when enabled, matching the conditional subscription in OnEnable.
            if (loggerEnabled)
                UnsubscribeFromEvents();
        }

        private void OnDestroy ()
        {
            if (timer != null)
                timer.Dispose();
            if (www != null)
                www.Dispose();
        }

        private void OnToggleRemoteStatistics (EvToggleRemoteStatistics ev)
        {
            // Each toggle event inverts the state, and the preference is written so the next
            // OnEnable restores it.
            loggerEnabled = !loggerEnabled;

            if (loggerEnabled)
            {
                Debug.LogWarning("Remote logger Enabled");
                PlayerPrefs.SetInt("remoteLogger", 1);
                // Records of a level already running are stamped from here on.
                timer = new Timer(TimerType.UnityLogic, OnUpdate);
                SubscribeToEvents();
            }
            else
            {
                Debug.LogWarning("Remote logger Disabled");
                PlayerPrefs.SetInt("remoteLogger", 0);
                UnsubscribeFromEvents();
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private void SubscribeToEvents ()
        {
            Debug.Log("Remote Logger - Enabled");
            EventManager.Subscribe<EvLevelStarted>(OnLevelStarted);
            EventManager.Subscribe<EvTilesMatchStatistics>(OnTilesMatchStatistics);
            EventManager.Subscribe<EvLevelCompleted>(OnLevelCompleted);
            EventManager.Subscribe<SyncLightning>(OnLightning);
            EventManager.Subscribe<SyncShuffle>(OnShuffle);
            EventManager.Subscribe<SyncHint>(OnHint);
            EventManager.Subscribe<SyncHighlightBlocked>(OnHighlightBlocked);
            EventManager.Subscribe<EvAddPairs>(OnAddPairs);
            EventManager.Subscribe<EvChangePairsOptions>(OnChangePairsOptions);
            EventManager.Subscribe<EvTileFreezed>(OnTileFreezed);
            EventManager.Subscribe<EvRefillTimer>(OnRefillTimer);
        }

        // ReSharper disable once InconsistentNaming
        private void UnsubscribeFromEvents ()
        {
            EventManager.Unsubscribe<EvLevelStarted>(OnLevelStarted);
            EventManager.Unsubscribe<EvTilesMatchStatistics>(OnTilesMatchStatistics);
            EventManager.Unsubscribe<EvLevelCompleted>(OnLevelCompleted);
            EventManager.Unsubscribe<SyncLightning>(OnLightning);
            EventManager.Unsubscribe<SyncShuffle>(OnShuffle);
            EventManager.Unsubscribe<SyncHint>(OnHint);
            EventManager.Unsubscribe<SyncHighlightBlocked>(OnHighlightBlocked);
            EventManager.Unsubscribe<EvAddPairs>(OnAddPairs);
            EventManager.Unsubscribe<EvChangePairsOptions>(OnChangePairsOptions);
            EventManager.Unsubscribe<EvTileFreezed>(OnTileFreezed);
            EventManager.Unsubscribe<EvRefillTimer>(OnRefillTimer);
            Debug.Log("Remote Logger - Disabled");
        }

        /// <summary>
        /// Runs on each tick of the level timer; once the current request has finished it is
        /// released and the next queued URL is started, which is what drains the queue.
        /// </summary>
        private void OnUpdate ()
        {
            if (www != null && www.isDone)
            {
                www.Dispose();
                www = null;
                SendRequest();
            }
        }

        private void PrepareRequest (bool force)
        {
            // Example: with maxLogsPerRequest 5 and startIndex 1, the batch is queued once index
            // reaches 6, that is after five records.
            if (force || index - startIndex >= maxLogsPerRequest)
            {
                // The device id is fetched by a synchronous broadcast each time a request is
                // built.
                var userId = EventManager.SyncBroadcast(new SyncUserID()).userId;
                // URL layout: script address, deviceId, encoded level start time, startIndex, then
                // the pending records appended as they are.
                requests.Enqueue(new StringBuilder(googleScriptUrl)
                    .Append("?deviceId=").Append(userId)
                    .Append("&startTime=").Append(UrlEncode(levelStartTime.ToString()))
                    .Append("&startIndex=").Append(startIndex)
                    .Append(logs).ToString());
                logs = string.Empty;
                // The next batch continues numbering where this one ended.
                startIndex = index;
                SendRequest();
            }
        }

        private void SendRequest ()
        {
            // Does nothing while a request is running; OnUpdate calls it again once that request
            // completes.
            if (www == null && requests.Any())
                www = new WWW(requests.Dequeue());
        }

        private void OnLevelStarted (EvLevelStarted ev)
        {
            // Numbering restarts every level, so records are told apart by startTime plus index.
            index = 1;
            startIndex = 1;
            levelStartTime = DateTime.Now;
            // Must exist before the other handlers run, since they all read timer.ElapsedTime.
            if (timer != null)
                timer.Dispose();
            timer = new Timer(TimerType.UnityLogic, OnUpdate);
            var sb = new StringBuilder(logs);
            // Field 1 of every record is elapsed time, which is 0 for the start record.
            sb.Append("&p_").Append(index).Append("_1=").Append(0);
            sb.Append("&p_").Append(index).Append("_2=").Append("Start");
            // Zero-based ids are shifted to one-based.
            sb.Append("&p_").Append(index).Append("_3=").Append(((byte) ev.id.CaseId) + 1);
            sb.Append("&p_").Append(index).Append("_4=").Append((ev.id.ChapterId + 1));
            sb.Append("&p_").Append(index).Append("_5=").Append((ev.id.Index + 1));
            sb.Append("&p_").Append(index).Append("_6=").Append(ev.timeToCompleteInSeconds);
            sb.Append("&p_").Append(index).Append("_7=").Append(ev.tilesCount);
            logs = sb.ToString();
            index++;
            PrepareRequest(false);
        }

        private void OnTilesMatchStatistics (EvTilesMatchStatistics ev)
        {
            var sb = new StringBuilder(logs);
            sb.Append("&p_").Append(index).Append("_1=").Append(timer.ElapsedTime);
            sb.Append("&p_").Append(index).Append("_2=").Append("Match");
            sb.Append("&p_").Append(index).Append("_3=").Append(ev.reason);
            sb.Append("&p_").Append(index).Append("_4=").Append(ev.score.ToString());
            sb.Append("&p_").Append(index).Append("_5=").Append(ev.combo.ToString());
            // Tile text is URL-encoded so its characters cannot break the query string.
            sb.Append("&p_").Append(index).Append("_6=").Append(UrlEncode(ev.tiles.Item1.ToString()));
            sb.Append("&p_").Append(index).Append("_7=").Append(ev.tiles.Item1.TileType);
            sb.Append("&p_").Append(index).Append("_8=").Append(UrlEncode(ev.tiles.Item2.ToString()));
            sb.Append("&p_").Append(index).Append("_9=").Append(ev.tiles.Item2.TileType);
            logs = sb.ToString();
            index++;
            PrepareRequest(false);
        }

        private void OnLightning (SyncLightning ev)
        {
            var sb = new StringBuilder(logs);
            sb.Append("&p_").Append(index).Append("_1=").Append(timer.ElapsedTime);
            sb.Append("&p_").Append(index).Append("_2=").Append("Lightning");
            sb.Append("&p_").Append(index).Append("_3=").Append(ev.reason);
            sb.Append("&p_").Append(index).Append("_4=").Append(ev.pairsCount);
            logs = sb.ToString();
            index++;
            // Forces a request at once, taking along any match records still waiting.
            PrepareRequest(true);
        }

        private void OnShuffle (SyncShuffle ev)
        {
            var sb = new StringBuilder(logs);
            sb.Append("&p_").Append(index).Append("_1=").Append(timer.ElapsedTime);
            sb.Append("&p_").Append(index).Append("_2=").Append("Shuffle");
            sb.Append("&p_").Append(index).Append("_3=").Append(ev.reason);
            logs = sb.ToString();
            index++;
            PrepareRequest(true);
        }

        private void OnHint (SyncHint ev)
        {
            var sb = new StringBuilder(logs);
            sb.Append("&p_").Append(index).Append("_1=").Append(timer.ElapsedTime);
            sb.Append("&p_").Append(index).Append("_2=").Append("Hint");
            logs = sb.ToString();
            index++;
            PrepareRequest(true);
        }

        private void OnHighlightBlocked (SyncHighlightBlocked ev)
        {
            var sb = new StringBuilder(logs);
            sb.Append("&p_").Append(index).Append("_1=").Append(timer.ElapsedTime);
            sb.Append("&p_").Append(index).Append("_2=").Append("HighlightBlocked");
            sb.Append("&p_").Append(index).Append("_3=").Append(true);
            logs = sb.ToString();
            index++;
            PrepareRequest(true);
        }

        private void OnAddPairs (EvAddPairs ev)
        {
            var sb = new StringBuilder(logs);
            sb.Append("&p_").Append(index).Append("_1=").Append(timer.ElapsedTime);
            sb.Append("&p_").Append(index).Append("_2=").Append("Flower");
            sb.Append("&p_").Append(index).Append("_3=").Append(ev.pairsCount);
            logs = sb.ToString();
            index++;
            PrepareRequest(true);
        }

        private void OnChangePairsOptions (EvChangePairsOptions ev)
        {
            var sb = new StringBuilder(logs);
            sb.Append("&p_").Append(index).Append("_1=").Append(timer.ElapsedTime);
            sb.Append("&p_").Append(index).Append("_2=").Append("Rabbit");
            sb.Append("&p_").Append(index).Append("_3=").Append(ev.pairsCount);
            logs = sb.ToString();
            index++;
            PrepareRequest(true);
        }

        private void OnTileFreezed (EvTileFreezed ev)
        {
            var sb = new StringBuilder(logs);
            sb.Append("&p_").Append(index).Append("_1=").Append(timer.ElapsedTime);
            sb.Append("&p_").Append(index).Append("_2=").Append("TileFreezed");
            logs = sb.ToString();
            index++;
            PrepareRequest(true);
        }

        private void OnRefillTimer (EvRefillTimer ev)
        {
            var sb = new StringBuilder(logs);
            sb.Append("&p_").Append(index).Append("_1=").Append(timer.ElapsedTime);
            sb.Append("&p_").Append(index).Append("_2=").Append("RefillTimer");
            sb.Append("&p_").Append(index).Append("_3=").Append(ev.reason);
            sb.Append("&p_").Append(index).Append("_4=").Append(ev.secondsCount);
            logs = sb.ToString();
            index++;
            PrepareRequest(true);
        }

        private void OnLevelCompleted (EvLevelCompleted ev)
        {
            var sb = new StringBuilder(logs);
            sb.Append("&p_").Append(index).Append("_1=").Append(timer.ElapsedTime);
            sb.Append("&p_").Append(index).Append("_2=").Append("Complete");
            sb.Append("&p_").Append(index).Append("_3=").Append(!ev.failed);
            sb.Append("&p_").Append(index).Append("_4=").Append(ev.stats.score);
            sb.Append("&p_").Append(index).Append("_5=").Append(ev.stats.tileBonus);
            sb.Append("&p_").Append(index).Append("_6=").Append(ev.stats.timeBonus);
            sb.Append("&p_").Append(index).Append("_7=").Append(ev.stats.stars);
            logs = sb.ToString();
            index++;
            PrepareRequest(true);
            // Records are flushed before disposal; with the timer gone OnUpdate no longer runs, so
            // anything still queued is sent only after the next level's timer exists.
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Keeps ASCII letters and digits, turns a space into '+', and writes any other byte of the
        /// text's UTF-8 form as '%' plus its value in lowercase hex, e.g. "a b:é" becomes "a+b%3a%c3%a9".
        /// </summary>
        private static string UrlEncode (string text)
        {
            var textReader = new MemoryStream(Encoding.UTF8.GetBytes(text));
            var textWriter = new StringWriter();
            // ReadByte returns -1 at the end of the text, which ends the loop.
            var nextByte = textReader.ReadByte();
            while (nextByte != -1)
            {
                if (nextByte >= '0' && nextByte <= '9'
                    || nextByte >= 'A' && nextByte <= 'Z'
                    || nextByte >= 'a' && nextByte <= 'z')
                {
                    textWriter.Write((char) nextByte);
                }
                else if (nextByte == ' ')
                {
                    textWriter.Write("+");
                }
                else
                {
                    textWriter.Write("%{0:x2}", nextByte);
                }
                nextByte = textReader.ReadByte();
            }
            return textWriter.ToString();
        }
    }
}
