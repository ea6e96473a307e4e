/*
 * Shared state machine for special tiles that expire on a timer. Init stores the active and
 * warning durations and starts the machine from Inactive, which becomes Active if the tile is not
 * blocked. Active shows the effect and waits activeTime minus warningTime. Warning then waits
 * warningTime minus one second. WarningLast plays a final animation whose completion ends the tile
 * unmatched. Blocking during Active or Warning drops back to Inactive, and a later unblock
 * restarts from the full active time. A match at any stage completes the tile as matched, which
 * hides the UI and removes both the component and the effect.
 */
using System;
using Assets.Scripts.Effects;
using Assets.Scripts.Story;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;
using JetBrains.Annotations;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    public abstract class SpecialTileWithTimer : SpecialTileBase
    {
        /// <summary>
        /// Holds the single pending stage timer; null while no stage is being timed.
        /// </summary>
        [CanBeNull]
        protected Timer timer;

        private int activeTime;

        private int warningTime;

        /// <summary>
        /// Defaults to Inactive, the first enum value, so Init can start the machine.
        /// </summary>
        private State state;

        private SkeletonAnimation skeletonAnimation;

        protected SpecialTileWithTimer(TileType type) : base(type)
        {
            this.timer = null;
        }

        public abstract void Init(ChapterModel chapterModel);

        protected void Init(int activeTime, int warningTime)
        {
            this.activeTime = activeTime;
            this.warningTime = warningTime;
            // Reads Self, so Init must run after Awake; an unblocked tile becomes Active right
            // here.
            ValidateState(Self.Blocked);
        }
        
        public virtual void OnEnable()
        {
            Self.OnBlockedStatusChanged += OnBlockingStatusChanged;
            Self.OnMatchedStatusChanged += OnMatchedStatusChanged;
            // When matching starts, the pending timer is stopped so the tile cannot expire
            // mid-match.
            Self.OnStartMatching += StopTimer;
            EventManager.Subscribe<EvToggleGameTimer>(OnToggleGameTimer);
            EventManager.Subscribe<EvCompleteLevel>(OnCompleteLevel);
        }

        public override void Awake()
        {
            base.Awake();

            ToggleUI(true);
        }

        public virtual void OnDisable()
        {
            // Stops the pending timer before unsubscribing, so no stage callback reaches a
            // disabled component.
            StopTimer();

            Self.OnBlockedStatusChanged -= OnBlockingStatusChanged;
            Self.OnMatchedStatusChanged -= OnMatchedStatusChanged;
            Self.OnStartMatching -= StopTimer;
            EventManager.Unsubscribe<EvToggleGameTimer>(OnToggleGameTimer);
            EventManager.Unsubscribe<EvCompleteLevel>(OnCompleteLevel);
        }

        protected virtual void OnCompleteLevel(EvCompleteLevel ev)
        {
            StopTimer();
            if(skeletonAnimation)
            {
                skeletonAnimation.timeScale = 0f;
            }
            ToggleUI(false);
            DestroySelf();
        } 

        protected virtual void OnToggleGameTimer(EvToggleGameTimer ev)
        {
            if(skeletonAnimation)
            {
                skeletonAnimation.timeScale = ev.enabled ? 1f : 0f;
            }
        }

        private void StopTimer()
        {
            // In Active and Warning the pending timer is disposed. In WarningLast the timer is
            // already spent, so only the completion handler is detached and the final animation no
            // longer completes the tile.
            switch(state)
            {
                case State.Complete:
                    break;
                case State.Inactive:
                    break;
                case State.Active:
                    if(timer != null)
                    {
                        timer.Dispose();
                        timer = null;
                    }
                    break;
                case State.Warning:
                    if(timer != null)
                    {
                        timer.Dispose();
                        timer = null;
                    }
                    break;
                case State.WarningLast:
                    skeletonAnimation.state.Complete -= OnAnimationComplete;
                    break;
            }
        }

        private void OnBlockingStatusChanged(bool blocked)
        {
            ValidateState(blocked);
        }

        private void OnMatchedStatusChanged(bool matched)
        {
            if(matched)
            {
                // Guards against completing twice if the final animation already ended the tile.
                if(state != State.Complete)
                {
                    StopTimer();
                    BecomeComplete(true);
                }
            }
        }

        /// <summary>
        /// Blocking discards progress: the timer stops and the effect is removed, so a later
        /// BecomeActive starts a fresh full cycle.
        /// </summary>
        protected virtual void BecomeInactive()
        {
            StopTimer();

            state = State.Inactive;
            DestroyEffect();
        }

        protected virtual void BecomeActive()
        {
            state = State.Active;
            // The effect plays its appear animation, then loops idle on track 0 until the warning
            // stage.
            skeletonAnimation = Self.PlaySpineEffect(GetEffectPrefab(), false, false);
            SpineUtils.Play(skeletonAnimation, GameplaySettings.Instance.effectAppear, false);
            skeletonAnimation.state.AddAnimation(0, GameplaySettings.Instance.effectIdle, true, 0);

            // The first stage lasts activeTime minus warningTime; e.g. 10000 and 3000 give 7000 ms
            // before the warning.
            timer = new Timer(TimerType.GameLogic, activeTime - warningTime, BecomeWarning);
        }

        protected virtual void BecomeWarning()
        {
            state = State.Warning;
            SpineUtils.Play(skeletonAnimation, GameplaySettings.Instance.effectWarning, true);
            // Warning lasts warningTime minus 1000, leaving the last second for the final
            // animation; e.g. 3000 gives 2000 ms.
            timer = new Timer(TimerType.GameLogic, warningTime - 1000, BecomeWarningLast);

        }

        protected virtual void BecomeWarningLast()
        {
            state = State.WarningLast;

            SpineUtils.Play(skeletonAnimation, GameplaySettings.Instance.effectWarningLast);
            skeletonAnimation.state.Complete += OnAnimationComplete;
        }

        private void OnAnimationComplete(TrackEntry trackEntry)
        {
            BecomeComplete(false);
        }

        protected virtual void BecomeComplete(bool matched)
        {
            // Completion happens at most once, and ToggleUI runs before DestroySelf resets the
            // tile's special behaviour.
            if(state != State.Complete)
            {
                state = State.Complete;
                ToggleUI(false);
                DestroySelf();
                DestroyEffect();
            }
        }

        private void ValidateState(bool blocked)
        {
            // WarningLast and Complete ignore blocking, so the final animation always plays
            // through.
            switch(state)
            {
                case State.Active:
                case State.Warning:
                    if(blocked)
                    {
                        BecomeInactive();
                    }
                    break;
                case State.Inactive:
                    if(!blocked)
                    {
                        BecomeActive();
                    }
                    break;
            }
        }

        private void DestroyEffect()
        {
            if(skeletonAnimation)
            {
                Destroy(skeletonAnimation.gameObject);
            }
        }

        protected abstract GameObject GetEffectPrefab();

        private enum State
        {
            Inactive,
            Active,
            Warning,
            WarningLast,
            Complete
        }
    }
}
