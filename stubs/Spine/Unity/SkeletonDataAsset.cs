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
    }
}
