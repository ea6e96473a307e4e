/*
 * Drives one star's Show animator flag from score broadcasts, showing it once the earned stars
 * reach this star's index.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Score
{
    [RequireComponent(typeof(Animator))]
    public class StarEffect : MonoBehaviour
    {
        /// <summary>
        /// Compared with starsCount, so index 2 shows once two or more stars are earned.
        /// </summary>
        public int starIndex;
        
        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvScoreChanged>(OnScoreChanged);
            EventManager.Subscribe<EvGameModeStatusChanged>(OnGameModeStatusChanged);
        }
        
        private void OnDisable()
        {
            EventManager.Unsubscribe<EvScoreChanged>(OnScoreChanged);
            EventManager.Unsubscribe<EvGameModeStatusChanged>(OnGameModeStatusChanged);
        }

        private void OnGameModeStatusChanged(EvGameModeStatusChanged ev)
        {
            // Any game mode status change hides the star, whether the mode was enabled or
            // disabled; the next score broadcast shows it again if it is earned.
            ShowStar(false);
        }

        private void OnScoreChanged(EvScoreChanged ev)
        {
            ShowStar(ev.starsCount >= starIndex);
        }

        private void ShowStar(bool show)
        {
            animator.SetBool("Show", show);
        }
    }
}
