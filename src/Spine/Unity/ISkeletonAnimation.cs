/*
 * Exposes the skeleton of a Unity component, and raises events at three bone update stages during
 * LateUpdate. ISkeletonComponent adds the data asset that the skeleton was built from.
 */
using UnityEngine;
using Spine;

namespace Spine.Unity {
	public interface ISkeletonAnimation {
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;
		void LateUpdate ();
		Skeleton Skeleton { get; }
	}

	public interface ISkeletonComponent {
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}
}
