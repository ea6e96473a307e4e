/*
 * Field object whose grid cell is taken from a corner of its box collider rather than from its
 * pivot. GetCoordShift gives the collider's max-x, min-y point in local space. ComputeCellCord
 * adds that shift before converting to a cell and keeps the current z cell. ComputeLocalPosition
 * subtracts it after converting back, so the two conversions mirror each other.
 */
using Assets.Scripts.Utils.Collections;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    [RequireComponent(typeof(Collider))]
    [SelectionBase]
    public class EmbeddedFieldObject : FieldObject
    {
        public SizeInt3 size;
        public bool fixedZCoord;

        public override SizeInt3 Size { get { return size; } }
        /// <summary>
        /// One cell wide and deep at full height; the horizontal edge is full width and one cell
        /// high.
        /// </summary>
        public override SizeInt3 EdgeSize { get { return new VectorInt3(1, size.height, 1); } }
        public override SizeInt3 HorizontalEdgeSize { get { return new VectorInt3(size.width, 1, 1); } }

        public override VectorInt3 ComputeCellCord()
        {
            return Level.ToCellCoord(transform.localPosition + GetCoordShift(), CellCoord.z);
        }

        public override Vector3 ComputeLocalPosition()
        {
            var position = Level.ToLocalCoord(CellCoord) - GetCoordShift();
            
            if (fixedZCoord)
                position.z = transform.localPosition.z;

            return position;
        }

        protected Vector3 GetCoordShift()
        {
            ownCollider = GetComponent<BoxCollider>();

            // A collider centred at (0, 1, 0) with size (2, 2, 1) gives a shift of (1, 0, 0).
            var center = ownCollider.center;

            center.x += ownCollider.size.x * 0.5f;
            center.y -= ownCollider.size.y * 0.5f;

            return center;
        }
    }
}
