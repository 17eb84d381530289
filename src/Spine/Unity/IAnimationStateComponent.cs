/*
 * Spine Unity components exposing their AnimationState through one read-only property.
 */
using UnityEngine;

namespace Spine.Unity {
	public interface IAnimationStateComponent {
		AnimationState AnimationState { get; }
	}
}
