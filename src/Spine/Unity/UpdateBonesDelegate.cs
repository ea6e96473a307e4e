/*
 * Is the handler type for bone update events, and receives the animated component.
 */
namespace Spine.Unity {
	public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);
}
