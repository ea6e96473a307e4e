/*
 * Animator state behaviour that plays the flip animations of a hidden tile. Entering the state
 * plays the face-to-nape (hide) animation and leaving it plays nape-to-face (reveal), but only
 * when the tile has an effect scheduled and is not blocked; otherwise the schedule is cleared.
 * During playback the tile's own view is hidden and a lazily created Spine object animates the
 * tile's symbol in its place. On completion the view comes back, the schedule is cleared and the
 * Spine object is deactivated.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    public class HiddenTileEffect : StateMachineBehaviour
    {
        public string napeToFaceAnimation = "nape_to_face";

        public string faceToNapeAnimation = "face_to_nape";

        private SkeletonAnimation effectOrNull;

        private Tile tileOrNull;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            InitView(animator);
            if(tileOrNull)
            {
                // A tile that is unscheduled or blocked skips the animation, and the flag is
                // cleared so a stale schedule cannot fire on a later transition.
                if(tileOrNull.IsEffectScheduled && !tileOrNull.Blocked)
                {
                    PlayAnimation(faceToNapeAnimation, Sound.GameFieldHiddenTileHide);
                }
                else
                {
                    tileOrNull.IsEffectScheduled = false;
                }
            }
        }
        
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            InitView(animator);
            if(tileOrNull)
            {
                if(tileOrNull.IsEffectScheduled && !tileOrNull.Blocked)
                {
                    PlayAnimation(napeToFaceAnimation, Sound.GameFieldHiddenTileReveal);
                }
                else
                {
                    tileOrNull.IsEffectScheduled = false;
                }
            }
        }

        private void OnAnimationComplete(TrackEntry trackentry)
        {
            // Unsubscribes first, so each PlayAnimation triggers this handler only once.
            effectOrNull.state.Complete -= OnAnimationComplete;
            if(tileOrNull != null)
            {
                // Restores the real tile view and ends the scheduled effect.
                tileOrNull.ToggleView(true);
                tileOrNull.IsEffectScheduled = false;
            }

            if(effectOrNull)
            {
                effectOrNull.gameObject.SetActive(false);
            }
        }

        private void PlayAnimation(string animationName, Sound sound)
        {
            if(effectOrNull && tileOrNull)
            {
                effectOrNull.gameObject.SetActive(true);
                tileOrNull.ToggleView(false);
                // The Spine effect is given the tile's current symbol so the flip shows the right
                // face.
                effectOrNull.GetComponentInChildren<SpriteRenderer>().sprite = tileOrNull.symbolSprite.sprite;
                effectOrNull.state.Complete += OnAnimationComplete;
                SpineUtils.Play(effectOrNull, animationName);

                EventManager.Broadcast(new EvPlaySound(sound));
            }
        }

        private void InitView(Animator animator)
        {
            // The tile and the Spine effect are looked up once and then reused on later state
            // enters and exits.
            if(tileOrNull == null)
            {
                tileOrNull = animator.gameObject.GetComponent<Tile>();
            }

            if(effectOrNull == null && tileOrNull != null)
            {
                // The Spine effect is created as a child of the tile at a fixed local offset and
                // stays inactive until a flip plays.
                effectOrNull = MonoBehaviour.Instantiate(tileOrNull.TileSet.hiddenEffectPrefab, tileOrNull.transform);
                effectOrNull.transform.localPosition = new Vector3(-0.68f, 0.9f, -0.29f);
                effectOrNull.gameObject.SetActive(false);
            }
        }
    }
}
