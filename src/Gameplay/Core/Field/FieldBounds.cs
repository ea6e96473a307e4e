/*
 * A field object whose sizes are all zero; it takes its position from the FieldObject computation,
 * except for depth.
 */
using Assets.Scripts.Utils.Collections;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    [RequireComponent(typeof(BoxCollider))]
    public class FieldBounds : FieldObject
    {
        public override SizeInt3 Size => VectorInt3.Zero;
        public override SizeInt3 EdgeSize => VectorInt3.Zero;
        public override SizeInt3 HorizontalEdgeSize => VectorInt3.Zero;

        public override Vector3 ComputeLocalPosition()
        {
            Vector3 point = base.ComputeLocalPosition();
            // Keeps the z already set on the transform.
            point.z = transform.localPosition.z;
            return point;
        }
    }
}
