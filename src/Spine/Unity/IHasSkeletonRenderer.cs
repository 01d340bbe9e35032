/*
 * Contract for types exposing a SkeletonRenderer through a read-only property.
 */
using UnityEngine;

namespace Spine.Unity {
	public interface IHasSkeletonRenderer {
		SkeletonRenderer SkeletonRenderer { get; }
	}
}
