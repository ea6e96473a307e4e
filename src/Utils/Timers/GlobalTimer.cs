/*
 * Schedules one-shot actions and per-frame callbacks on several millisecond clocks, and fires them
 * from update events. Timers are added and removed through SyncAddTimer and EvRemoveTimer events.
 * Each clock has a queue of pending actions keyed by end time and one chained onUpdate delegate.
 * EvUpdate advances the graphic clocks and EvFixedUpdate the logic clocks; each advance stores the
 * new time, fires the due actions in end-time order, then runs the onUpdate chain. Game clocks
 * follow Unity time minus an offset, stand still while paused, and can be pushed ahead with
 * EvPromoteGameTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Timers
{
    public class GlobalTimer : MonoBehaviour
    {
        /// <summary>
        /// Pairs a one-shot action with a per-frame callback; timers due at the same end time are
        /// merged into one queue entry through these operators.
        /// </summary>
        public class TimerActions
        {
            [CanBeNull] public UnityAction action;
            [CanBeNull] public UnityAction onUpdate;

            public TimerActions(UnityAction action, UnityAction onUpdate)
            {
                this.action = action;
                this.onUpdate = onUpdate;
            }

            /// <summary>
            /// Combines both delegate pairs into a new instance; Delegate.Combine with a null side
            /// returns the other side.
            /// </summary>
            public static TimerActions operator+(TimerActions timerActions1, TimerActions timerActions2)
            {
                var action = (UnityAction) Delegate.Combine(timerActions1.action, timerActions2.action);
                var onUpdate = (UnityAction) Delegate.Combine(timerActions1.onUpdate, timerActions2.onUpdate);
                return new TimerActions(action, onUpdate);
            }
            
            /// <summary>
            /// Removes the second pair's delegates from the first and returns a new instance; a
            /// delegate emptied by the removal becomes null.
            /// </summary>
            public static TimerActions operator-(TimerActions timerActions1, TimerActions timerActions2)
            {
                var action = (UnityAction) Delegate.Remove(timerActions1.action, timerActions2.action);
                var onUpdate = (UnityAction) Delegate.Remove(timerActions1.onUpdate, timerActions2.onUpdate);
                return new TimerActions(action, onUpdate);
            }
        }

        /// <summary>
        /// One queue per clock, indexed by TimerType; the sorted dictionaries keep the earliest end
        /// time first, which OnUpdate relies on.
        /// </summary>
        private readonly IDictionary<long, TimerActions>[] actionsQueues =
            new IDictionary<long, TimerActions>[(int) TimerType.TimerMax];

        /// <summary>
        /// Per-clock chain of registered onUpdate callbacks, from queued timers and from
        /// update-only ones.
        /// </summary>
        private readonly UnityAction[] onUpdateActions = new UnityAction[(int) TimerType.TimerMax];
        /// <summary>
        /// Latest time of each clock in milliseconds; static so GetCurentTime can read it without
        /// an instance.
        /// </summary>
        private static readonly long[] times = new long[(int) TimerType.TimerMax];

        private bool pause;
        /// <summary>
        /// Milliseconds by which game time lags Unity time: game time is Unity time minus this
        /// value.
        /// </summary>
        private long gameTimeDelta;

        /// <summary>
        /// Builds the queues here because Awake runs before OnEnable, which clears them.
        /// </summary>
        private void Awake()
        {
            for (int i = 0; i < actionsQueues.Length; ++i)
                actionsQueues[i] = new SortedDictionary<long, TimerActions>();
        }

        private void OnEnable()
        {
            pause = false;
            gameTimeDelta = 0;

            // Each clock restarts at its source's current time: RealLogic from the unbiased real
            // clock, the rest from Unity time, so game time starts equal to Unity time.
            for (var i = 0; i < times.Length; ++i)
            {
                times[i] = i == (int) TimerType.RealLogic ? GetRealTime() : GetUnityTime();
                onUpdateActions[i] = null;
                actionsQueues[i].Clear();
            }

            EventManager.Subscribe<EvUpdate>(OnUpdate);
            EventManager.Subscribe<EvFixedUpdate>(OnFixedUpdate);
            EventManager.Subscribe<EvToggleGameTimer>(OnToggleGameTimer);
            EventManager.Subscribe<SyncAddTimer>(OnSyncAddTimer);
            EventManager.Subscribe<EvRemoveTimer>(OnUnscheduleAction);
            EventManager.Subscribe<SyncGamePaused>(OnSyncGamePaused);
            EventManager.Subscribe<EvPromoteGameTime>(OnPromoteGameTime);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvUpdate>(OnUpdate);
            EventManager.Unsubscribe<EvFixedUpdate>(OnFixedUpdate);
            EventManager.Unsubscribe<EvToggleGameTimer>(OnToggleGameTimer);
            EventManager.Unsubscribe<SyncAddTimer>(OnSyncAddTimer);
            EventManager.Unsubscribe<EvRemoveTimer>(OnUnscheduleAction);
            EventManager.Unsubscribe<SyncGamePaused>(OnSyncGamePaused);
            EventManager.Unsubscribe<EvPromoteGameTime>(OnPromoteGameTime);
        }

        private void OnSyncAddTimer(SyncAddTimer ev)
        {
            // elapsedTime back-dates the start. For example, with the clock at 5000, elapsedTime
            // 200 and delay 1000, start is 4800 and end is 5800, so the action fires 800 ms later.
            var startTime = times[(int) ev.timerType] - ev.elapsedTime;
            var endTime = 0L;

            var actions = new TimerActions(ev.action, ev.onUpdate);
            // Timers without an action are never queued; they keep endTime 0 and only join the
            // onUpdate chain.
            if (actions.action != null)
            {
                endTime = startTime + ev.delay;
                var queue = actionsQueues[(int) ev.timerType];
                if (queue.ContainsKey(endTime))
                {
                    // Takes the entry's merged onUpdate out before merging and adds the new merged
                    // one back, so the chain holds it as one run that the removal at firing time
                    // matches.
                    onUpdateActions[(int) ev.timerType] -= queue[endTime].onUpdate;
                    queue[endTime] += actions;
                }
                else
                    queue[endTime] = actions;

                onUpdateActions[(int) ev.timerType] += queue[endTime].onUpdate;
            }
            else
                onUpdateActions[(int) ev.timerType] += actions.onUpdate;

            // Written back into the event so the sender gets the handle it needs to remove the
            // timer.
            ev.timerInfo = new TimerInfo(ev.timerType, startTime, endTime, actions);
        }

        /// <summary>
        /// Reverses OnSyncAddTimer using the handle: subtracts the actions from their end-time
        /// entry, then removes the onUpdate from the chain.
        /// </summary>
        private void OnUnscheduleAction(EvRemoveTimer ev)
        {
            var queue = actionsQueues[(int) ev.timerInfo.timerType];
            if (ev.timerInfo.actions.action != null)
            {
                var endTime = ev.timerInfo.endTime;
                if (queue.ContainsKey(endTime))
                {
                    queue[endTime] -= ev.timerInfo.actions;
                    if (queue[endTime] == null)
                        queue.Remove(endTime);
                }
            }

            onUpdateActions[(int) ev.timerInfo.timerType] -= ev.timerInfo.actions.onUpdate;
        }

        /// <summary>
        /// Drains the queue from its smallest key while that key is not after curTime. Each entry
        /// is removed, and its onUpdate dropped from the chain, before its action runs. Then the
        /// remaining chain runs once, so callbacks of timers that just fired do not run on this
        /// tick.
        /// </summary>
        private void OnUpdate(TimerType timerType, long curTime)
        {
            times[(int) timerType] = curTime;
            var queue = actionsQueues[(int) timerType];
            while (queue.Any())
            {
                // First is read again on each pass because a fired action may have added or
                // removed entries.
                var first = queue.First();
                if (first.Key <= curTime)
                {
                    onUpdateActions[(int) timerType] -= first.Value.onUpdate;
                    queue.Remove(first.Key);
                    if (first.Value.action != null)
                        first.Value.action();
                }
                else
                    break;
            }

            if (onUpdateActions[(int) timerType] != null)
                onUpdateActions[(int) timerType]();
        }

        /// <summary>
        /// The Unity graphic clock advances on every update, the game graphic clock only when not
        /// paused.
        /// </summary>
        private void OnUpdate(EvUpdate ev)
        {
            var unityTime = GetUnityTime();
            OnUpdate(TimerType.UnityGraphic, unityTime);

            if (pause)
                return;

            var gameTime = unityTime - gameTimeDelta;
            OnUpdate(TimerType.GameGraphic, gameTime);
        }

        /// <summary>
        /// On fixed updates, real and Unity logic time always advance, game logic time only when
        /// not paused.
        /// </summary>
        private void OnFixedUpdate(EvFixedUpdate ev)
        {
            var realTime = GetRealTime();
            OnUpdate(TimerType.RealLogic, realTime);

            var unityTime = GetUnityTime();
            OnUpdate(TimerType.UnityLogic, unityTime);

            if (pause)
                return;

            var gameTime = unityTime - gameTimeDelta;
            OnUpdate(TimerType.GameLogic, gameTime);
        }

        /// <summary>
        /// Resuming sets the offset so game time continues from the last GameLogic value. For
        /// example, paused at game 10000 and resumed at Unity 13000, the offset becomes 3000 and
        /// game time resumes at 10000.
        /// </summary>
        private void OnToggleGameTimer(EvToggleGameTimer ev)
        {
            pause = !ev.enabled;
            if (!pause)
                gameTimeDelta = GetUnityTime() - times[(int)TimerType.GameLogic];
        }

        private void OnSyncGamePaused(SyncGamePaused ev)
        {
            ev.paused = pause;
        }

        /// <summary>
        /// Shrinking the offset moves game time ahead by delay ms and updates both game clocks at
        /// once, firing timers due in that span, even while paused.
        /// </summary>
        private void OnPromoteGameTime(EvPromoteGameTime ev)
        {
            gameTimeDelta -= ev.delay;
            var unityTime = GetUnityTime();
            var gameTime = unityTime - gameTimeDelta;
            OnUpdate(TimerType.GameGraphic, gameTime);
            OnUpdate(TimerType.GameLogic, gameTime);
        }

        /// <summary>
        /// Returns the value stored by the last update, not a fresh reading.
        /// </summary>
        public static long GetCurentTime(TimerType timerType)
        {
            return times[(int) timerType];
        }

        private static long GetRealTime()
        {
            var timeSpan = TimeSpan.FromTicks(UnbiasedTime.Instance.Now().Ticks);
            return (long) timeSpan.TotalMilliseconds;
        }

        /// <summary>
        /// Unity's scaled game time in milliseconds, truncated.
        /// </summary>
        private static long GetUnityTime()
        {
            return (long)(Time.time * 1000.0f);
        }
    }
}
