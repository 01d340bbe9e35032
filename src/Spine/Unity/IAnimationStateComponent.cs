/*
 * Contract for components exposing an AnimationState through a read-only property.
 */
using UnityEngine;

namespace Spine.Unity {
	public interface IAnimationStateComponent {
		AnimationState AnimationState { get; }
	}
}
