/*
 * Timer is a disposable handle over GlobalTimer. Its constructors broadcast a SyncAddTimer and
 * keep the TimerInfo that the handler writes back, and Dispose broadcasts EvRemoveTimer with that
 * TimerInfo. Its properties derive elapsed, remaining, duration and progress from the TimerInfo
 * and from GlobalTimer's stored clock times. The other types are the event payloads GlobalTimer
 * listens for.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Timers
{
    /// <summary>
    /// Handle for one registration: the clock, the start and end times in ms, and the exact actions
    /// that were added, which removal subtracts again.
    /// </summary>
    public class TimerInfo
    {
        public readonly TimerType timerType;
        public long startTime;
        public readonly long endTime;
        public readonly GlobalTimer.TimerActions actions;

        public TimerInfo(TimerType timerType, long startTime, long endTime, GlobalTimer.TimerActions actions)
        {
            this.timerType = timerType;
            this.startTime = startTime;
            this.endTime = endTime;
            this.actions = actions;
        }
    }

    public class Timer : IDisposable
    {
        public TimerInfo timerInfo;

        public Timer(TimerType timerType, int duration, int elapsedTime, UnityAction action, UnityAction onUpdate = null)
        {
            timerInfo = EventManager.SyncBroadcast(new SyncAddTimer(timerType, duration, elapsedTime, action, onUpdate)).timerInfo;
        }

        public Timer(TimerType timerType, int duration, UnityAction action, UnityAction onUpdate = null)
            : this(timerType, duration, 0, action, onUpdate)
        {
        }

        /// <summary>
        /// Update-only timer: it has no action, so it is never queued, and onUpdate runs every tick
        /// until the timer is disposed.
        /// </summary>
        public Timer(TimerType timerType, UnityAction onUpdate)
            : this(timerType, 0, 0, null, onUpdate)
        {
        }

        /// <summary>
        /// Clearing timerInfo makes repeated calls do nothing; the properties read timerInfo and so
        /// need a timer that has not been disposed.
        /// </summary>
        public void Dispose()
        {
            if (timerInfo != null)
            {
                EventManager.Broadcast(new EvRemoveTimer(timerInfo));
                timerInfo = null;
            }
        }
        
        public int ElapsedTime
        {
            get
            {
                var curTime = GlobalTimer.GetCurentTime(timerInfo.timerType);
                // Clamped to 0 through int.MaxValue, so a start that lies in the future reads as
                // 0.
                return (int) Math.Min(Math.Max(0, curTime - timerInfo.startTime), int.MaxValue);
            }

            // Re-registers with the same total duration but a new elapsed time, reading the type,
            // Duration and actions before Dispose clears timerInfo. For example, with duration
            // 1000, a value of 400 gives start now-400 and end now+600; a value of -300 gives
            // duration 1300 with elapsed 0.
            set
            {
                var timerType = timerInfo.timerType;
                var elapsedTime = value;
                var duration = Duration;
                var actions = timerInfo.actions;

                if (elapsedTime < 0)
                {
                    duration -= elapsedTime;
                    elapsedTime = 0;
                }

                Dispose();
                timerInfo = EventManager.SyncBroadcast(new SyncAddTimer(timerType, duration, elapsedTime, actions.action, actions.onUpdate)).timerInfo;
            }
        }
        
        public int EstimatedTime
        {
            get
            {
                var curTime = GlobalTimer.GetCurentTime(timerInfo.timerType);
                // Remaining ms, negative once the end time has passed.
                return (int) (timerInfo.endTime - curTime);
            }
        }
        
        public int Duration
        {
            get { return (int) (timerInfo.endTime - timerInfo.startTime); }
        }

        public float Progress
        {
            get { return Mathf.Min( ElapsedTime / (float) Duration, 1.0f ); }
        }

        public float InverseProgress
        {
            // Remaining fraction, floored at 0.
            get { return Mathf.Max( 0.0f, EstimatedTime / (float) Duration ); }
        }
    }

    public struct EvToggleGameTimer
    {
        public readonly bool enabled;

        public EvToggleGameTimer(bool enabled)
        {
            this.enabled = enabled;
        }
    }

    /// <summary>
    /// A class, so the value the handler writes into paused is seen by the sender.
    /// </summary>
    public class SyncGamePaused
    {
        public bool paused;
    }

    /// <summary>
    /// A class because GlobalTimer writes timerInfo into it for the sender to read.
    /// </summary>
    public class SyncAddTimer
    {
        public readonly TimerType timerType;
        public readonly int delay;
        public readonly int elapsedTime;
        public readonly UnityAction action;
        public readonly UnityAction onUpdate;
        
        public TimerInfo timerInfo;

        public SyncAddTimer(TimerType timerType, int delay, int elapsedTime, UnityAction action, UnityAction onUpdate)
        {
            this.timerType = timerType;
            this.delay = delay;
            this.elapsedTime = elapsedTime;
            this.action = action;
            this.onUpdate = onUpdate;
        }
    }

    public struct EvRemoveTimer
    {
        public readonly TimerInfo timerInfo;

        public EvRemoveTimer(TimerInfo timerInfo)
        {
            this.timerInfo = timerInfo;
        }
    }

    /// <summary>
    /// Milliseconds by which game time is moved ahead.
    /// </summary>
    public struct EvPromoteGameTime
    {
        public readonly int delay;

        public EvPromoteGameTime(int delay)
        {
            this.delay = delay;
        }
    }
}
