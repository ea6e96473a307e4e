/*
 * Shows the score as text through the TextTemplate base and animates changes with an
 * IntEasingEffect. Its changed callback writes each value and sets the animator's Highlight flag
 * to match the animated flag.
 */
using Assets.Scripts.Localization;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Score
{
    [RequireComponent(typeof(IntEasingEffect))]
    public class ScoreDataProvider : TextTemplate
    {
        public IntEasingEffect easingEffect;
        public Animator animator;

        protected override void OnEnable()
        {
            base.OnEnable();
            EventManager.Subscribe<EvScoreChanged>(OnScoreChanged);
            easingEffect.changed += Refresh;
            // Draws the current eased value once on enable, with no highlight.
            Refresh(easingEffect.Value, false);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventManager.Unsubscribe<EvScoreChanged>(OnScoreChanged);
            easingEffect.changed -= Refresh;
        }

        public void UpdateScore(int score)
        {
            // A zero score, as after level setup, is shown at once and the easing is reset, rather
            // than counting down.
            if (score == 0)
            {
                UpdateValue("0");
                easingEffect.Reset();
            }
            else
            {
                easingEffect.Value = score;
            }
        }

        private void OnScoreChanged(EvScoreChanged ev)
        {
            UpdateScore(ev.score);
        }

        private void Refresh(int value, bool animated)
        {
            UpdateValue(value.ToString());
            animator.SetBool("Highlight", animated);
        }
    }
}
