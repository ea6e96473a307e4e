/*
 * Exposes the AnimationState that a Unity component drives.
 */
using UnityEngine;
using Spine;

namespace Spine.Unity {
	public interface IAnimationStateComponent {
		AnimationState AnimationState { get; }
	}
}
