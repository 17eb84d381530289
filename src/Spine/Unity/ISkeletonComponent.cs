/*
 * Spine Unity components exposing a SkeletonDataAsset and a Skeleton.
 */
namespace Spine.Unity {
	public interface ISkeletonComponent {
		SkeletonDataAsset SkeletonDataAsset { get; }

		Skeleton Skeleton { get; }
	}
}
