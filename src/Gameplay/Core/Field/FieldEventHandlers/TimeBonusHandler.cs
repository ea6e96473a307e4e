/*
 * Drains the level's remaining time as a bonus in steps of random length. During each step a
 * timer's progress shows up to timeBonusTimeDelta being taken off the remaining time. When the
 * step ends, that amount is subtracted and another step starts, until nothing is left. Speed-up
 * events scale the amount per step, and the final step hands OnComplete to the effect event;
 * OnComplete then unsubscribes and announces completion.
 */
using Assets.Scripts.Effects;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.Score;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Windows.LevelResults;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;
using Assets.Scripts.Utils.Trajectories;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers
{
    /// <summary>
    /// Holds the level's total time and the time already used; the remaining bonus is their
    /// difference.
    /// </summary>
    public struct EvActivateTimeBonus
    {
        public int timeToComplete;
        public int timeSpend;

        public EvActivateTimeBonus(int timeToComplete, int timeSpend)
        {
            this.timeToComplete = timeToComplete;
            this.timeSpend = timeSpend;
        }
    }

    public class TimeBonusHandler : FieldEventHandler<EvActivateTimeBonus>
    {
        [CanBeNull]
        private Timer timer;

        [CanBeNull]
        private TrajectoryBase trajectory;
        
        private int timeToComplete;
        
        /// <summary>
        /// The most time drained in one step; it is cut to the remaining time when less remains.
        /// </summary>
        private float timeBonusTimeDelta;
        private int timeBonusLeft;

        public TimeBonusHandler()
        {
        }

        protected override void OnEvent(EvActivateTimeBonus ev)
        {
            timeToComplete = ev.timeToComplete;
            timeBonusTimeDelta = GameplaySettings.Instance.timeBonusTimeDelta;
            timeBonusLeft = ev.timeToComplete - ev.timeSpend;
            StartTimeBonusTimer();

            var view = EventManager.SyncBroadcast(new SyncLevelTimer()).view;
            if (view != null)
            {
                var effectPlayer = view.gameObject.AddComponent<ParticleEffectPlayer>();
                effectPlayer.Init(GameplaySettings.Instance.timerEffectPrefab, view.transform, Vector3.zero);
                // The speed-up subscription is only made when a timer view exists, and OnComplete
                // removes it.
                EventManager.Subscribe<EvSpeedUpBonusEffect>(OnSpeedUpBonusEffect);
            }
        }

        private void OnSpeedUpBonusEffect(EvSpeedUpBonusEffect ev)
        {
            // Each speed-up event compounds, multiplying the per-step amount again.
            timeBonusTimeDelta *= GameplaySettings.Instance.timeBonusSpeedUpCoef;
        }

        private void OnTimeBonus()
        {
            // Shows the value falling during a step; with Progress 0.5 and a delta of 1000, the
            // displayed time is 500 below the remaining time.
            int decreasedTimeMs = (int)(timer.Progress * timeBonusTimeDelta);
            EventManager.Broadcast(new EvLevelTimeChanged(timeBonusLeft - decreasedTimeMs, timeToComplete));
        }

        private void StartTimeBonusTimer()
        {
            // The step length is a random integer between the configured minimum and maximum.
            int nextTimeBonusInterval = UnityEngine.Random.Range(GameplaySettings.Instance.timeBonusIntervalMin, GameplaySettings.Instance.timeBonusIntervalMax);
            // Prevents one step from draining past zero: with 300 left and a delta of 1000, the
            // delta becomes 300.
            if (timeBonusLeft < timeBonusTimeDelta)
            {
                timeBonusTimeDelta = timeBonusLeft;
            }
            timer = new Timer(TimerType.UnityGraphic, nextTimeBonusInterval, OnTimeBonusEffect, OnTimeBonus);
        }

        private void OnTimeBonusEffect()
        {
            // Progress is read before the timer reference is dropped.
            int decreasedTime = (int)(timer.Progress * timeBonusTimeDelta);
            timer = null;
            // When the drained amount covers the remainder, it is clamped to exactly the remainder
            // and no further timer starts.
            bool lastTimeBonusIteration = decreasedTime >= timeBonusLeft;
            if (lastTimeBonusIteration)
            {
                decreasedTime = timeBonusLeft;
                timeBonusLeft = 0;
            }
            else
            {
                timeBonusLeft -= decreasedTime;
                StartTimeBonusTimer();
            }
            EventManager.Broadcast(new EvLevelTimeChanged(timeBonusLeft, timeToComplete));
            EventManager.Broadcast(new EvPlayTimeBonusEffect(decreasedTime, timeToComplete, lastTimeBonusIteration ? OnComplete : null));
        }

        private void OnComplete()
        {
            EventManager.Unsubscribe<EvSpeedUpBonusEffect>(OnSpeedUpBonusEffect);
            EventManager.Broadcast(new EvTimeBonusComplete());
        }
    }
}
