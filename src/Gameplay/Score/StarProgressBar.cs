/*
 * Maps the eased score onto a bar whose three star marks sit at fixed fractions, and flies the
 * time bonus effect from the level timer to the bar's head. The star thresholds are fetched once
 * on enable from ScoreController through a sync request, so they must already be set up by then.
 * The time bonus flight ends by broadcasting EvTimeBonus, which ScoreController turns into score,
 * and then calls the caller's callback.
 */
using System;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Diagnostics;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Score
{
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public class StarProgressBar : MonoBehaviour
    {
        public float lerp = 0.005f;
        /// <summary>
        /// Bar fractions at which each star threshold is drawn; they must rise from first to third
        /// for the mapping to keep rising with the score.
        /// </summary>
        public float visualProgressFor1stStar = 0.64f;
        public float visualProgressFor2ndStar = 0.808f;
        public float visualProgressFor3rdStar = 0.892f;
        
        [NotNull]
        public Transform headTransform;

        [NotNull]
        public Animator animator;
        public IntEasingEffect easingEffect;

        public UnityEventFloat OnValueChanged;

        private int scoreFor1stStar;
        private int scoreFor2ndStar;
        private int scoreFor3rdStar;

        private void OnEnable()
        {
            easingEffect.changed += OnScoreChanged;
            
            // The handler writes into this request object, so its progress field holds the
            // thresholds once the call returns.
            var ev = EventManager.SyncBroadcast(new SyncRequestProgressParams());
            
            scoreFor1stStar = ev.progress.scoreFor1stStar;
            scoreFor2ndStar = ev.progress.scoreFor2ndStar;
            scoreFor3rdStar = ev.progress.scoreFor3rdStar;
            
            EventManager.Subscribe<EvPlayTimeBonusEffect>(OnPlayTimeBonusEffect);
        }

        private void OnDisable()
        {
            easingEffect.changed -= OnScoreChanged;
            
            EventManager.Unsubscribe<EvPlayTimeBonusEffect>(OnPlayTimeBonusEffect);
        }

        private void OnPlayTimeBonusEffect(EvPlayTimeBonusEffect ev)
        {
            var timer = EventManager.SyncBroadcast(new SyncLevelTimer()).view;
            // With no timer view the effect is skipped and the callback is never called.
            if (timer != null)
            {
                // spawn effect
                var effect = Instantiate(GameplaySettings.Instance.timeBonusEffectPrefab,
                    timer.transform.position, timer.transform.rotation);
                effect.Play();

                var trajectory = new Utils.Trajectories.BezierTrajectory(
                    Utils.Timers.TimerType.UnityGraphic,
                    effect.transform,
                    effect.transform.localPosition + GameplaySettings.Instance.timeBonusEffectOffsets,
                    headTransform.position,
                    effect.transform.localScale,
                    GameplaySettings.Instance.timeBonusEffectParameters);

                Utils.Trajectories.FlyController.AddFlyer(effect.gameObject, trajectory, () =>
                {
                    EventManager.Broadcast(new EvPlaySound(Sound.TimeBonusAdded));
                    // Bonus time over level time: for example 15 of 60 seconds gives 0.25.
                    EventManager.Broadcast(new EvTimeBonus((float) ev.curTimeBonus / ev.timeToComplete));
                    if (ev.callbackOnCompleteOrNull != null)
                    {
                        ev.callbackOnCompleteOrNull();
                    }
                });
            }
        }

        private void OnScoreChanged(int score, bool animated)
        {
            UpdateView(score);
            animator.SetBool("Highlight", animated);
        }

        /// <summary>
        /// The score arrives as a float so the ratios below are not integer divisions.
        /// </summary>
        private void UpdateView(float score)
        {
            float progress;
            
            // Linear within each band between thresholds. With thresholds 2000, 4000 and 6000, a
            // score of 3000 gives 0.64 + 0.168 * 1000 / 2000 = 0.724.
            if (score <= scoreFor1stStar)
            {
                progress = visualProgressFor1stStar * score / scoreFor1stStar;
            }
            else if (score <= scoreFor2ndStar)
            {
                progress = visualProgressFor1stStar +
                           (visualProgressFor2ndStar - visualProgressFor1stStar) *
                           (score - scoreFor1stStar) / (scoreFor2ndStar - scoreFor1stStar);
            }
            else if (score <= scoreFor3rdStar)
            {
                progress = visualProgressFor2ndStar +
                           (visualProgressFor3rdStar - visualProgressFor2ndStar) *
                           (score - scoreFor2ndStar) / (scoreFor3rdStar - scoreFor2ndStar);
            }
            else
            {
                // Past the third star the bar keeps filling and reaches 1 at twice the third
                // threshold, 12000 in the example above; the cap below holds it there.
                progress = visualProgressFor3rdStar + (1 - visualProgressFor3rdStar) *
                    (score - scoreFor3rdStar) / scoreFor3rdStar;
            }
                
            OnValueChanged.Invoke(Mathf.Min(progress, 1));
        }
    }
}
