// Stand-in for Spine-Unity's BoneFollower (runtime API, own code): keeps its transform on a bone of a skeleton.
using UnityEngine;

namespace Spine.Unity
{
    public class BoneFollower : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public string boneName;
        public bool followLocalScale;

        private void LateUpdate()
        {
            if (skeletonRenderer == null || string.IsNullOrEmpty(boneName))
            {
                return;
            }
            var bone = skeletonRenderer.Skeleton.FindBone(boneName);
            transform.position = skeletonRenderer.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0f));
            if (followLocalScale)
            {
                transform.localScale = new Vector3(bone.ScaleX, bone.ScaleY, transform.localScale.z);
            }
        }
    }
}
