// Stand-in for Spine-Unity's SkeletonGraphic (runtime API, own code): a UI skeleton that runs its AnimationState each frame.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic, ISkeletonComponent, IAnimationStateComponent, ISkeletonAnimation
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;

        [NonSerialized] protected Skeleton skeleton;
        [NonSerialized] protected AnimationState state;

        public event UpdateBonesDelegate UpdateLocal;
        public event UpdateBonesDelegate UpdateWorld;
        public event UpdateBonesDelegate UpdateComplete;

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        protected virtual void Awake()
        {
            Initialize(false);
        }

        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite)
            {
                return;
            }
            // With no asset this builds a blank skeleton, whereas Spine-Unity leaves the graphic
            // uninitialized.
            skeleton = SkeletonDataAsset.NewSkeleton(skeletonDataAsset);
            state = new AnimationState(skeleton.Data);
        }

        private void Update()
        {
            Update(Time.deltaTime);
        }

        public void Update(float deltaTime)
        {
            if (skeleton != null)
            {
                SkeletonAnimation.Advance(this, state, skeleton, deltaTime * timeScale, UpdateLocal, UpdateWorld, UpdateComplete);
            }
        }

        // Spine builds the UI mesh here; the stand-in has no renderer, so there is nothing to build.
        public void LateUpdate()
        {
        }
    }
}
