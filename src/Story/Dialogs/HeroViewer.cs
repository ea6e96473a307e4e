/*
 * Previews one hero prefab at a time inside a UI slot. Public methods cycle through heroesPrefabs,
 * switch to another idle pose, pick a random different emotion, and step through preset scales.
 * Changes are reported through the UnityEventString fields. SwitchCharacter destroys the previous
 * instance, instantiates the selected prefab under heroSlot, sets pose Idle1 with emotion
 * Neutral1, and reapplies the current scale. EvHeroAnimationScheduled events are forwarded to
 * updateHeroAnimationName.
 */
using System;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Collections;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Utils.Timers;
using ApplangaSDK.Unity;
using Spine;
using Spine.Unity;
using System.Linq;

namespace Assets.Scripts.Story.Dialogs
{
    /// <summary>
    /// Carries an animation name, which HeroViewer relays to updateHeroAnimationName.
    /// </summary>
    public struct EvHeroAnimationScheduled
    {
        public readonly string animationName;
        public EvHeroAnimationScheduled(string animationName)
        {
            this.animationName = animationName;
        }
    }

    public class HeroViewer : MonoBehaviour
    {
        public HeroViewUI[] heroesPrefabs;
        public GameObject heroSlot;
        public UnityEventString updateHeroName;
        public UnityEventString updateHeroEmotion;
        public UnityEventString updateHeroAnimationName;

        #region Private members

        HeroViewUI currentHero = null;
        int currentHeroIndex = 0;
        private int currentScale = 0;
        /// <summary>
        /// Paired by index with scalesOffsets: index 3 gives scale 1.5 and an x offset of -585.
        /// </summary>
        readonly float[] scales = { 0.5f, 0.75f, 1f, 1.5f, 2f };
        readonly float[] scalesOffsets = { -200, -300, -340, -585, -804 };

        #endregion

        public void OnEnable()
        {
            EventManager.Subscribe<EvHeroAnimationScheduled>(OnHeroAnimationScheduled);
        }

        public void OnDisable()
        {
            EventManager.Unsubscribe<EvHeroAnimationScheduled>(OnHeroAnimationScheduled);
        }

        public void Start()
        {
            SwitchCharacter();
        }

        public void SwitchToNextCharacter()
        {
            // Wraps forward: with three prefabs, index 2 goes to 0.
            currentHeroIndex = (currentHeroIndex + 1) % heroesPrefabs.Length;
            SwitchCharacter();
        }

        public void SwitchToPreviousCharacter()
        {
            // Length is added before subtracting so the modulo never sees a negative number: index
            // 0 with three prefabs gives (3 + 0 - 1) % 3 = 2.
            currentHeroIndex = (heroesPrefabs.Length + currentHeroIndex - 1) % heroesPrefabs.Length;
            SwitchCharacter();
        }

        public void SwitchPose()
        {
            // Unity's object-to-bool conversion, which is false for a missing or destroyed hero.
            if (currentHero)
            {
                currentHero.SwitchIdlePose();
            }
        }

        public void SwitchEmotion()
        {
            if (currentHero != null)
            {
                var emotionView = currentHero.GetComponent<HeroEmotionView>();
                var emotions = emotionView.emotions;
                // At least two entries are needed so the Where filter can leave a candidate other
                // than the current emotion.
                if (emotions.Length > 1)
                {
                    var newEmotion = emotions.Where(x => x.id != emotionView.CurrentEmotion).ToArray().Random();
                    currentHero.UpdateEmotion(newEmotion.id, true);
                    updateHeroEmotion.Invoke(newEmotion.id.ToString());
                }
            }
        }

        public void IncreaseScale()
        {
            // Clamped to the last index, so repeated calls stay at scale 2.
            currentScale = Math.Min(currentScale + 1, scales.Length - 1);
            ValidateScale();
        }

        public void DecreaseScale()
        {
            currentScale = Math.Max(currentScale - 1, 0);
            ValidateScale();
        }

        private void ValidateScale()
        {
            // Applies a uniform scale and the paired anchored x offset, with y fixed at 0.
            heroSlot.GetComponent<RectTransform>().localScale = Vector3.one * scales[currentScale];
            heroSlot.GetComponent<RectTransform>().anchoredPosition = new Vector3(scalesOffsets[currentScale], 0);
        }

        private void SwitchCharacter()
        {
            // Destroy old hero
            if (currentHero != null)
            {
                // Unity destroys the object at the end of the frame, so the old and new heroes
                // briefly coexist.
                Destroy(currentHero.gameObject);
            }

            // Create new hero
            currentHero = Instantiate(heroesPrefabs[currentHeroIndex]);
            currentHero.gameObject.SetActive(true);
            // Passing false keeps the prefab's local transform relative to the slot instead of
            // preserving its world position.
            currentHero.transform.SetParent(heroSlot.transform, false);

            // Register in dialog
            updateHeroName.Invoke(Applanga.GetString(currentHero.heroName, "No name", new object[0]));

            // Setup correct animation
            currentHero.ScheduleAnimation(HeroPoseId.Idle1, false, HeroEmotion.Neutral1, true);
            // Reads the emotion the view actually holds, which stays unchanged if SetupEmotion
            // returned early.
            updateHeroEmotion.Invoke(currentHero.GetComponent<HeroEmotionView>().CurrentEmotion.ToString());

            ValidateScale();
        }

        void OnHeroAnimationScheduled(EvHeroAnimationScheduled ev)
        {
            updateHeroAnimationName.Invoke(ev.animationName);
        }
    }
}
