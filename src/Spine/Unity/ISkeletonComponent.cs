/*
 * Contract exposing both a SkeletonDataAsset and a Skeleton, each read-only.
 */
namespace Spine.Unity {
	public interface ISkeletonComponent {
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}
}
