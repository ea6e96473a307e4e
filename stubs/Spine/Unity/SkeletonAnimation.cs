// Stand-in for Spine-Unity's SkeletonAnimation (runtime API, own code): runs its AnimationState each frame.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation, IAnimationStateComponent
    {
        [NonSerialized] public AnimationState state;

        public bool loop;
        public float timeScale = 1f;

        [SerializeField] protected string _animationName;

        public event UpdateBonesDelegate UpdateLocal;
        public event UpdateBonesDelegate UpdateWorld;
        public event UpdateBonesDelegate UpdateComplete;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        // Setting it after initialization plays the animation on track 0 (or clears track 0 when empty).
        public string AnimationName
        {
            get
            {
                var entry = valid ? state.GetCurrent(0) : null;
                return entry != null ? entry.Animation.Name : _animationName;
            }
            set
            {
                _animationName = value;
                if (!valid)
                {
                    return;
                }
                if (string.IsNullOrEmpty(value))
                {
                    state.ClearTrack(0);
                }
                else
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            base.Initialize(overwrite);
            // Built from the skeleton data, so no mix durations apply; Spine-Unity builds it from
            // the asset's AnimationStateData.
            state = new AnimationState(skeleton.Data);
            if (!string.IsNullOrEmpty(_animationName))
            {
                state.SetAnimation(0, _animationName, loop);
                Update(0f);
            }
        }

        private void Update()
        {
            Update(Time.deltaTime);
        }

        public void Update(float deltaTime)
        {
            if (valid)
            {
                Advance(this, state, skeleton, deltaTime * timeScale, UpdateLocal, UpdateWorld, UpdateComplete);
            }
        }

        /// <summary>One update of an animated skeleton, shared with SkeletonGraphic: the state runs, then the bone update events.</summary>
        internal static void Advance(ISkeletonAnimation animated, AnimationState state, Skeleton skeleton, float delta,
            UpdateBonesDelegate local, UpdateBonesDelegate world, UpdateBonesDelegate complete)
        {
            state.Update(delta);
            state.Apply(skeleton);
            local?.Invoke(animated);
            skeleton.UpdateWorldTransform();
            if (world != null)
            {
                world(animated);
                skeleton.UpdateWorldTransform();
            }
            complete?.Invoke(animated);
        }
    }
}
