/*
 * Contract for types exposing an ISkeletonComponent through a read-only property.
 */
using UnityEngine;

namespace Spine.Unity {
	public interface IHasSkeletonComponent {
		ISkeletonComponent SkeletonComponent { get; }
	}
}
