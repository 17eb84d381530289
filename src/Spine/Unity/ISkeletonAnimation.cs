/*
 * Skeleton animators raise local, world and complete bone-update events whose handlers receive an
 * ISkeletonAnimation, and expose LateUpdate and a Skeleton.
 */
namespace Spine.Unity {
	public interface ISkeletonAnimation {
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;

		void LateUpdate ();

		Skeleton Skeleton { get; }
	}

	public delegate void UpdateBonesDelegate (ISkeletonAnimation animated);
}
