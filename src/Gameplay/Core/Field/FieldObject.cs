/*
 * Base for objects placed on the field grid. Init stores a cell coordinate, moves the object to
 * the matching local position and caches the BoxCollider that Bounds reads, so Init must run
 * before Bounds.
 */
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Trajectories;
using UnityEngine;
using JetBrains.Annotations;

namespace Assets.Scripts.Gameplay.Core.Field {
	[SelectionBase, RequireComponent(typeof(BoxCollider))]
	public abstract class FieldObject : MonoBehaviour, IVisibleBound {
		[HideInInspector]
		public VectorInt3 CellCoord;

		protected BoxCollider ownCollider;

		[CanBeNull]
		public TrajectoryBase trajectoryOrNull { get; protected set; }

		public bool IsOnField { get; set; }

		public bool Visible() {
			return IsOnField;
		}

		public virtual bool IsAnchor() {
			return false;
		}

		/// <summary>
		/// While a trajectory runs, this reports the bounds the object will have at its end. The
		/// centre moves by the offset to Destination, converted through the parent's transform. The
		/// extents go through InverseScale with the current localScale and are then scaled by
		/// TargetScale.
		/// </summary>
		public Bounds Bounds() {
			if (trajectoryOrNull == null) {
				return ownCollider.bounds;
			}

			var oldBounds = ownCollider.bounds;

			var offsetLocal = trajectoryOrNull.Destination - transform.localPosition;

			var parent = transform.parent;
			var offset = parent
				? parent.TransformVector(offsetLocal)
				: offsetLocal;

			oldBounds.center += offset;
			oldBounds.extents = oldBounds.extents.InverseScale(transform.localScale);
			oldBounds.extents = Vector3.Scale(oldBounds.extents, trajectoryOrNull.TargetScale);
			return oldBounds;
		}

		protected virtual void OnDisable() {
			SafeDestroyTrajectory();
		}

		public abstract SizeInt3 Size { get; }

		public abstract SizeInt3 EdgeSize { get; }

		public abstract SizeInt3 HorizontalEdgeSize { get; }

		public virtual void Init(VectorInt3 cell) {
			CellCoord = cell;
			SetupWorldPosition();
			ownCollider = GetComponent<BoxCollider>();
		}

		/// <summary>
		/// Keeps the stored z layer and derives the rest of the cell from the current local
		/// position.
		/// </summary>
		public virtual VectorInt3 ComputeCellCord() {
			return Level.ToCellCoord(transform.localPosition, CellCoord.z);
		}

		public virtual Vector3 ComputeLocalPosition() {
			return Level.ToLocalCoord(CellCoord);
		}

		public void SetupWorldPosition() {
			transform.localPosition = ComputeLocalPosition();
		}

		protected void SafeDestroyTrajectory() {
			if (trajectoryOrNull != null) {
				trajectoryOrNull.Dispose();
				trajectoryOrNull = null;
			}
		}
	}
}
