/*
 * Shows a pin's state through its Animator bools, star sprites, tail, level counter and next-case
 * label, using the values Pin passes to UpdateView. On the first call, or when the state is
 * unchanged, the state is set directly. A change to Locked or Unlocked plays a transition with an
 * effect. The state is remembered so OnEnable can set the animator bools again when a pin hidden
 * by EvTogglePins is shown once more.
 */
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location.Pin
{
    [RequireComponent(typeof(Animator))]
    public class PinView : MonoBehaviour
    {
        /// <summary>
        /// The first starsCount entries are shown and the rest are hidden.
        /// </summary>
        public SpriteRenderer[] stars = new SpriteRenderer[3];

        public PinTail[] tails = new PinTail[4];

        public UnityEventString levelIndexUpdated;
        public UnityEventBool showNextCaseLabel;

        /// <summary>
        /// Added the first time a Level pin updates, keyed by the pin's display index. Door pins
        /// never get one.
        /// </summary>
        private Assets.Scripts.Gameplay.CameraMotions.CameraMarker markerOrNull;

        // System
        private Animator animator;

        /// <summary>
        /// Stays None until the first UpdateView call.
        /// </summary>
        private PinState state;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            // Before the first update there is no state to restore.
            if (state == PinState.None)
            {
                return;
            }
            
            InitView(state);
        }

        internal void UpdateView(PinType type, PinState newState, int starsCount, TailType tailType, int levelndex)
        {
            if (markerOrNull == null && type == PinType.Level)
            {
                markerOrNull = gameObject.AddComponent<Assets.Scripts.Gameplay.CameraMotions.CameraMarker>();
                markerOrNull.markerId = CameraMotion.FindMarkerForPin(levelndex);
            }

            foreach (var tail in tails)
            {
                // Only the tail whose type matches is shown. If none matches, all tails are
                // hidden.
                tail.gameObject.SetActive(tail.type == tailType);
            }

            for (var i = 0; i < stars.Length; i++)
            {
                // For example, starsCount 2 shows stars[0] and stars[1] and hides stars[2].
                stars[i].gameObject.SetActive(i < starsCount);
            }

            // Only Locked and Unlocked have animated transitions. A change to Unknown or Door logs
            // a warning and leaves the animator unchanged, but the new state is still stored
            // below.
            if (state == PinState.None || state == newState)
            {
                InitView(newState);
            }
            else
            {
                switch (newState)
                {
                    case PinState.Locked:
                        PlayBecomeLocked();
                        break;
                    case PinState.Unlocked:
                        PlayBecomeUnlocked();
                        break;
                    default:
                        Debug.LogWarningFormat("Invalid view state for pin {0}", newState);
                        break;
                }
            }

            if (type == PinType.Level)
            {
                ValidateCounter(levelndex);
            }

            // The label is shown only on the door that leads to the next case.
            showNextCaseLabel.Invoke(type == PinType.DoorToNextCase);

            // Stored last, because the comparison above needs the previous state.
            state = newState;
        }

        private void InitView(PinState newState)
        {
            switch (newState)
            {
                case PinState.Unknown:
                    PlayUnknown();
                    break;
                case PinState.Locked:
                    PlayLocked();
                    break;
                case PinState.Unlocked:
                    PlayUnlocked();
                    break;
                case PinState.Door:
                    PlayDoor();
                    break;
                default:
                    Debug.LogWarningFormat("Invalid view state for pin {0}", newState);
                    break;
            }
        }

        private void ValidateCounter(int levelIndex)
        {
            // Converts the zero-based index to the number shown, so 0 becomes "1".
            levelIndexUpdated.Invoke((levelIndex + 1).ToString());
        }

        private void PlayDoor()
        {
            // Only sets the Door bool. This class never clears it.
            animator.SetBool("Door", true);
        }

        private void PlayUnknown()
        {
            // An unknown pin also counts as locked for the animator.
            animator.SetBool("Unknown", true);
            animator.SetBool("Locked", true);
        }

        private void PlayLocked()
        {
            animator.SetBool("Unknown", false);
            animator.SetBool("Locked", true);
        }

        private void PlayBecomeLocked()
        {
            animator.SetBool("Locked", true);
            animator.SetBool("Unknown", false);
            // PlayEffect is set to true here and never reset by this class.
            animator.SetBool("PlayEffect", true);
        }

        private void PlayUnlocked()
        {
            animator.SetBool("Unknown", false);
            animator.SetBool("Locked", false);
        }

        private void PlayBecomeUnlocked()
        {
            animator.SetBool("Unknown", false);
            animator.SetBool("Locked", false);
            animator.SetBool("PlayEffect", true);
        }

        public bool Touched
        {
            set { animator.SetBool("Touched", value); }
        }
    }
}
