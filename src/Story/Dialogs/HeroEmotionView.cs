/*
 * Shows a hero's emotion by putting an attachment into a Spine slot. SetupEmotion returns early
 * when the emotion is unchanged. If an emotion was already shown, it either copies it into the
 * auxiliary slot and fades it out, or empties that slot. It then sets the new attachment in the
 * main slot and fades it in, or sets its alpha to 1. Awake caches the skeleton, and Start applies
 * initialEmotion with no transition.
 */
using Newtonsoft.Json.Utilities;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Gameplay.Core;

namespace Assets.Scripts.Story.Dialogs
{
    [RequireComponent(typeof(ISkeletonAnimation))]
    public class HeroEmotionView : MonoBehaviour
    {
        #region Public fields

        [SpineSlot("emotion", "", false)]
        public string emotionsSlot;

        [SpineSlot("emotion", "", false)]
        public string emotionsSlotAux;

        /// <summary>
        /// Maps emotion ids to attachment names; FindEmotionAttachment uses the first entry with a
        /// matching id.
        /// </summary>
        public EmotionAttachment[] emotions;

        public HeroEmotion initialEmotion;   

        #endregion

        #region Public functions

        /// <summary>
        /// The setter changes only the field, not the skeleton, and a later SetupEmotion with the
        /// same value returns early.
        /// </summary>
        public HeroEmotion CurrentEmotion { get { return currentEmotion; } set { currentEmotion = value; } }
        
        public void SetupEmotion(HeroEmotion emotionId, bool showTransition)
        {
            // Asking for the current emotion again does nothing, so no fade restarts.
            if (currentEmotion == emotionId)
            {
                return;
            }

            // Only the main slot name is checked; emotionsSlotAux is used as it is.
            if (string.IsNullOrEmpty(emotionsSlot))
            {
                Debug.LogWarningFormat("Emotion slot not found for hero {0}", gameObject.name);
                return;
            }

            // On the first call currentEmotion is None, so the auxiliary slot is left untouched.
            if (currentEmotion != HeroEmotion.None)
            {
                if (showTransition)
                {
                    skeletonAnimation.Skeleton.SetAttachment(emotionsSlotAux, FindEmotionAttachment(currentEmotion));
                    StartCoroutine(SpineUtils.PlayFadeEffectForSlot(skeletonAnimation.Skeleton, emotionsSlotAux, false, GameplaySettings.Instance.emotionTransitionDuration)); 
                }
                else
                {
                    skeletonAnimation.Skeleton.SetAttachment(emotionsSlotAux, null);
                }
            }

            currentEmotion = emotionId;
            skeletonAnimation.Skeleton.SetAttachment(emotionsSlot, FindEmotionAttachment(currentEmotion));

            if (showTransition)
            {
                StartCoroutine(SpineUtils.PlayFadeEffectForSlot(skeletonAnimation.Skeleton, emotionsSlot, true, GameplaySettings.Instance.emotionTransitionDuration));
            }
            else
            {
                skeletonAnimation.Skeleton.SetAlphaToSlot(emotionsSlot, 1f);
            }
        }
        #endregion

        #region Private functions

        void Awake()
        {
            skeletonAnimation = GetComponent<ISkeletonAnimation>();
        }

        void Start()
        {
            SetupEmotion(initialEmotion, false);
        }

        string FindEmotionAttachment(HeroEmotion emotionId)
        {
            var index = emotions.IndexOf(x => x.id == emotionId);
            if (index != -1)
            {
                var attachment = emotions[index].emotionAttachment;
                // An empty attachment name is passed on as null.
                return !string.IsNullOrEmpty(attachment) ? attachment : null;
            }

            // An id missing from emotions logs a warning and yields null.
            Debug.LogWarningFormat("Emotion not found {0}", emotionId);

            return null;
        }

        #endregion

        #region Private fields

        ISkeletonAnimation skeletonAnimation;

        /// <summary>
        /// Stays None until Start applies initialEmotion.
        /// </summary>
        HeroEmotion currentEmotion = HeroEmotion.None;

        #endregion
    }

}
