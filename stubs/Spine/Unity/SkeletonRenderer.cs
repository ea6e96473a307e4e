// Stand-in for Spine-Unity's SkeletonRenderer (runtime API, own code): builds the skeleton; draws nothing.
using System;
using UnityEngine;

namespace Spine.Unity
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;

        [NonSerialized] public bool valid;
        [NonSerialized] public Skeleton skeleton;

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

        public virtual void Awake()
        {
            Initialize(false);
        }

        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            skeleton = SkeletonDataAsset.NewSkeleton(skeletonDataAsset);
            valid = true;
        }

        // Spine builds the mesh here; the stand-in has no renderer, so there is nothing to build.
        public virtual void LateUpdate()
        {
        }
    }
}
