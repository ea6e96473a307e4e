/*
 * Restarts a Spine animation on track 0 from the setup pose, for either a UI or a world skeleton.
 * It also sets or fades one slot's alpha, finding the slot by name. The fade is a coroutine that
 * the caller must start, and it advances once per frame.
 */
using System.Collections;
using UnityEngine;
using Spine;
using Spine.Unity;
using UnityEngine.UI;

namespace Assets.Scripts.Utils
{
    public static class SpineUtils
    {
        public static void Play(this SkeletonGraphic skeletonAnimation, string animation, bool loop = false)
        {
            // Clearing the tracks and resetting to the setup pose stops bones keyed only by the
            // previous animation from keeping their old pose.
            skeletonAnimation.AnimationState.ClearTracks();
            skeletonAnimation.Skeleton.SetToSetupPose();
            
            skeletonAnimation.AnimationState.SetAnimation(0, animation, loop);
            // Applying the state and updating with zero time poses the skeleton right away, so the
            // new animation shows on this frame.
            skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
            skeletonAnimation.Update(0);
        }

        public static void Play(this SkeletonAnimation skeletonAnimation, string animation, bool loop = false)
        {
            skeletonAnimation.AnimationState.ClearTracks();
            skeletonAnimation.Skeleton.SetToSetupPose();

            skeletonAnimation.AnimationState.SetAnimation(0, animation, loop);
            skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
            skeletonAnimation.Update(0);
        }

        public static void SetAlphaToSlot(this Skeleton skeleton, string slotName, float alpha)
        {
            var slot = skeleton.Slots.Find(x => x.Data.Name == slotName);
            if (slot != null)
            {
                // The colour is reset to white, so any existing tint on the slot is lost.
                slot.SetColor(new Color(1f, 1f, 1f, alpha));
            }
            else
            {
                Debug.LogWarningFormat("Slot not found {0}", slotName);
            }
        }

        public static IEnumerator PlayFadeEffectForSlot(Skeleton skeleton, string slotName, bool visible, float fadeTime) {
            var slot = skeleton.Slots.Find(x => x.Data.Name == slotName);

            if (slot != null) {

                float dir = visible ? 1 : -1;

                slot.SetColor(new Color(1, 1, 1, visible ? 0 : 1));

                while ((visible && slot.A < 1) || (!visible && slot.A > 0)) {
                    // Each frame moves alpha by deltaTime/fadeTime, clamped to 0..1. With fadeTime
                    // 0.5 and 0.1 s frames, alpha steps by 0.2 and the fade ends after five
                    // frames.
                    float alpha = Mathf.Clamp(slot.A + dir * Time.deltaTime / fadeTime, 0f, 1f);
                    slot.SetColor(new Color(1, 1, 1, alpha));

                    yield return null;
                }
            }
            else {
                Debug.LogWarningFormat("Slot not found {0}", slotName);
            }
            
            yield return null;
        }
    }
}
