// Stand-in for Spine-Unity's SkeletonDataAsset (runtime API, own code): hands out one blank SkeletonData.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        [NonSerialized] private SkeletonData skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData == null)
            {
                skeletonData = new SkeletonData();
            }
            return skeletonData;
        }

        /// <summary>A skeleton in its setup pose, from the asset or, without one, from blank data.</summary>
        internal static Skeleton NewSkeleton(SkeletonDataAsset asset)
        {
            var skeleton = new Skeleton(asset != null ? asset.GetSkeletonData(false) : new SkeletonData());
            skeleton.UpdateWorldTransform();
            return skeleton;
        }
    }
}
