/*
 * Shows one localized dialog line through an animator-driven fade and reports the end through a
 * one-shot callback. A new text id sets the label and schedules the Play trigger. The trigger
 * fires at once if the animator is active, or on the next enable otherwise. Completion comes from
 * the animation's end, from an explicit skip, or immediately when the id repeats or is empty.
 */
using Assets.Scripts.AnimationState;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ApplangaSDK.Unity;

namespace Assets.Scripts.Story.Dialogs
{
    [RequireComponent(typeof(Animator))]
    public class DialogTextFadeEffect : MonoBehaviour, IAnimated
    {
        [NotNull] public Text text;

        private UnityAction onComplete;
        private Animator animator;
        /// <summary>
        /// Set when a new line is waiting for the Play trigger, so a line assigned while the
        /// animator is inactive still plays once the object is enabled.
        /// </summary>
        private bool effectScheduled;
        /// <summary>
        /// Remembers the line being shown so asking for the same id again completes at once instead
        /// of replaying. Clear resets it.
        /// </summary>
        private string currentTextId = string.Empty;
        
        void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            PlayEffectInternal();
        }

        private void OnDestroy()
        {
            onComplete = null;
        }

        public void PlayEffect(string textId)
        {
            PlayEffect(textId, null);
        }

        /// <summary>
        /// The callback is stored before any branch so even the immediate completions below reach
        /// it. An empty id clears the label but leaves currentTextId unchanged.
        /// </summary>
        public void PlayEffect(string textId, UnityAction onComplete = null)
        {
            this.onComplete = onComplete;

            if (currentTextId == textId)
            {
                OnAppearenceComplete();
            }
            else
            {
                if (string.IsNullOrEmpty(textId))
                {
                    text.text = string.Empty;
                    OnAppearenceComplete();
                }
                else
                {
                    currentTextId = textId;
                    // Falls back to the literal NO TRANSLATION when Applanga has no string for the
                    // id.
                    text.text = Applanga.GetString(currentTextId, "NO TRANSLATION");
                    effectScheduled = true;
                    PlayEffectInternal();
                }
            }
        }

        private void PlayEffectInternal()
        {
            // If the animator is inactive, the trigger stays pending and OnEnable retries it.
            if (animator.isActiveAndEnabled && effectScheduled)
            {
                effectScheduled = false;
                animator.SetTrigger("Play");    
            }
        }

        public void OnAnimationComplete()
        {
            OnAppearenceComplete();
        }
        
        public void CompleteEffect()
        {
            OnAppearenceComplete();
        }
        
        /// <summary>
        /// Acts only while the animator is active; otherwise the remembered id and callback are
        /// kept.
        /// </summary>
        public void Clear()
        {
            if (animator.isActiveAndEnabled)
            {
                animator.Play("Wait");
                currentTextId = string.Empty;
                onComplete = null;
            }
        }

        /// <summary>
        /// Invokes the pending callback once and then drops it, so repeated completion signals for
        /// one line fire it only once.
        /// </summary>
        private void OnAppearenceComplete()
        {
            if (onComplete != null)
            {
                onComplete();
                onComplete = null;
            }
        }
    }
}
