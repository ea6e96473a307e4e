/*
 * Plays the attached AudioSource only in the last seconds of an active, unpaused level while sound
 * is on. It keeps four flags and the time left. These are seeded by sync queries in OnEnable and
 * then updated from events. After every change ValidateState recomputes mute and play.
 */
using System;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Timers;
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(AudioSource))]
    public class LevelTimerSound : MonoBehaviour
    {
        private AudioSource source;

        private bool soundEnabled;
        private bool gamePaused;

        private int timeLeft;
        private bool levelActive;

        private void Awake()
        {
            source = GetComponent<AudioSource>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvLevelTimeChanged>(OnLevelTimerChanged);
            EventManager.Subscribe<EvSoundSettingChanged>(OnSoundSettingsChanged);
            EventManager.Subscribe<EvToggleGameTimer>(OnToggleGameTimer);
            EventManager.Subscribe<EvLevelStateChanged>(OnLevelStateChanged);

            // Seeding is needed because changes made while this was disabled produced no events
            // here.
            soundEnabled = EventManager.SyncBroadcast(new SyncSoundParams()).enabled;
            gamePaused = EventManager.SyncBroadcast(new SyncGamePaused()).paused;

            levelActive = EventManager.SyncBroadcast(new SyncLevelState()).active;
            
            var syncLevelTime = EventManager.SyncBroadcast(new SyncLevelTime());
            // If the query fails, Int32.MaxValue is about 2,147,483 seconds, which keeps the time
            // check false for any smaller threshold.
            timeLeft = syncLevelTime.success ? syncLevelTime.timeLeft : Int32.MaxValue;

            ValidateState();
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvLevelTimeChanged>(OnLevelTimerChanged);
            EventManager.Unsubscribe<EvSoundSettingChanged>(OnSoundSettingsChanged);
            EventManager.Unsubscribe<EvToggleGameTimer>(OnToggleGameTimer);
            EventManager.Unsubscribe<EvLevelStateChanged>(OnLevelStateChanged);
        }

        private void OnLevelStateChanged(EvLevelStateChanged ev)
        {
            levelActive = ev.active;
            ValidateState();
        }

        private void OnToggleGameTimer(EvToggleGameTimer ev)
        {
            // A disabled game timer counts as paused.
            gamePaused = !ev.enabled;
            ValidateState();
        }

        private void OnSoundSettingsChanged(EvSoundSettingChanged ev)
        {
            soundEnabled = ev.enabled;
            ValidateState();
        }

        private void OnLevelTimerChanged(EvLevelTimeChanged ev)
        {
            timeLeft = ev.timeLeft;
            ValidateState();
        }

        private void ValidateState()
        {
            var timeSpan = TimeSpan.FromMilliseconds(timeLeft);
            var sec = (int) timeSpan.TotalSeconds;

            // Both bounds are strict and seconds are truncated. With a threshold of 10, 9500 ms
            // gives 9 and plays, 10000 gives 10 and does not, and 500 gives 0 and does not.
            var soundAvailableByTime = 0 < sec && sec < GameplaySettings.Instance.secondsLeftForPlayingSoundFx;
            
            source.mute = !soundEnabled || !soundAvailableByTime || gamePaused || !levelActive;

            // Play starts only when not already playing, so frequent time updates do not restart
            // the clip. Stop when muted makes the next start begin from the clip's start.
            if (!source.mute && !source.isPlaying)
            {
                source.Play();
            }
            else if (source.mute && source.isPlaying)
            {
                source.Stop();
            }
        }
    }
}
