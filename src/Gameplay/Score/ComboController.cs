/*
 * Tracks a score multiplier from x1 to x5 that rises by one on each plain match and falls back
 * when a timer runs out. ScoreController calls OnMatchHappens and reads Multiplier. Every change
 * goes through SetMultiplier, which refills the progress to 1, restarts the timer for multipliers
 * above 1 and broadcasts the new multiplier and fill. The one timer field is owned here: each new
 * timer disposes the previous one. Reset runs on field activation, level completion and disable;
 * it drops to x1 and disposes the timer.
 */
using System;
using Assets.Scripts.AnimationState;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Timers;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Score
{
    public class ComboController : MonoBehaviour
    {
        public int Multiplier { get; private set; }

        [Header("Combo duration in seconds for x2-x5 multiplier"), Range(1, 60)]
        public int[] comboDuration = {6, 5, 4, 3};
        
        [Header("Reset multiplier to x1 on timer complete")]
        public bool resetMultiplierToOneOnTimerComplete;
        
        /// <summary>
        /// Also indexed by multiplier minus 2, so the sound played on reaching x3 is element 1.
        /// </summary>
        public Sound[] soundsOnPromotion = { Sound.GameHUDComboX2, Sound.GameHUDComboX3, Sound.GameHUDComboX4, Sound.GameHUDComboX5 };

        private const int MAX_COMBO = 5;
        
        [CanBeNull]
        private Timer timer;
        /// <summary>
        /// Share of the current combo time left: 1 right after a change, then it follows the
        /// timer's InverseProgress on each update.
        /// </summary>
        private float fill;
        
        private bool needUpdate;

        private void OnEnable()
        {
            EventManager.Subscribe<EvFieldActivationStarted>(OnFieldActivationStarted);
            EventManager.Subscribe<EvGameHUDEnabled>(OnGameHUDEnabled);
            EventManager.Subscribe<EvCompleteLevel>(OnCompleteLevel);
            EventManager.Subscribe<EvLevelCompleted>(OnLevelCompleted);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvFieldActivationStarted>(OnFieldActivationStarted);
            EventManager.Unsubscribe<EvGameHUDEnabled>(OnGameHUDEnabled);
            EventManager.Unsubscribe<EvCompleteLevel>(OnCompleteLevel);
            EventManager.Unsubscribe<EvLevelCompleted>(OnLevelCompleted);
            
            // Resetting here also broadcasts x1, so listening views show the base multiplier when
            // ScoreController turns this component off on a game mode change.
            Reset();
        }

        private void OnFieldActivationStarted(EvFieldActivationStarted ev)
        {
            Reset();
        }

        private void OnGameHUDEnabled(EvGameHUDEnabled ev)
        {
            // Re-sends the current state so a freshly enabled HUD shows it without waiting for the
            // next change.
            EventManager.Broadcast(new EvComboChanged(Multiplier));
            EventManager.Broadcast(new EvComboProgressChanged(fill));
        }

        private void OnCompleteLevel(EvCompleteLevel ev)
        {
            Reset();
        }
        
        private void OnLevelCompleted(EvLevelCompleted ev)
        {
            Reset();
        }

        public void OnMatchHappens()
        {
            PromoteCombo();
        }

        private void PromoteCombo()
        {
            // Clamped at MAX_COMBO, so a match at x5 keeps x5 but still replays the x5 sound and
            // restarts its timer; from x3 the result is x4.
            SetMultiplier(Math.Min(Multiplier + 1, MAX_COMBO));
            EventManager.Broadcast(new EvPlaySound(soundsOnPromotion[Multiplier - 2]));
            EventManager.Broadcast(new EvComboIncreased());
        }

        private void SetMultiplier(int multiplier)
        {
            Multiplier = multiplier;
            fill = 1;

            if (Multiplier > 1)
            {
                StartTimer();
            }

            EventManager.Broadcast(new EvComboChanged(Multiplier));
            EventManager.Broadcast(new EvComboProgressChanged(fill));
        }

        private void StartTimer()
        {
            DestroyTimer();
            // Seconds are converted to the timer's milliseconds; x3 with the defaults gives 5 *
            // 1000 = 5000.
            var duration = comboDuration[Multiplier - 2] * 1000;
            if (duration != 0)
            {
                timer = new Timer(TimerType.GameGraphic, duration, DecreaseMultiplier, OnUpdate);
            }
            else
            {
                Debug.LogError("Reduce period is zero for multiplier " + Multiplier);
            }
        }

        private void OnUpdate()
        {
            fill = timer.InverseProgress;
            EventManager.Broadcast(new EvComboProgressChanged(fill));
        }

        private void DecreaseMultiplier()
        {
            // Runs when the timer completes. Without the reset flag, x4 steps to x3 and
            // SetMultiplier starts a fresh x3 timer, while x2 steps to x1 and starts none.
            SetMultiplier(resetMultiplierToOneOnTimerComplete ? 1 : Math.Max(1, Multiplier - 1));
        }

        private void Reset()
        {
            // SetMultiplier(1) starts no timer, so disposing afterwards leaves no timer running.
            SetMultiplier(1);
            DestroyTimer();
        }
        
        private void DestroyTimer()
        {
            if (timer == null)
            {
                return;
            }
            timer.Dispose();
            timer = null;
        }
    }
}
