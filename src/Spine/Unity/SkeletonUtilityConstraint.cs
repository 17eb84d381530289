using UnityEngine;

namespace Spine.Unity {
	/// <summary>
	/// A base class for a SkeletonUtilityBone constraint, useful for procedural animation and other hacks.
	/// </summary>
	[RequireComponent(typeof(SkeletonUtilityBone))]
	[ExecuteInEditMode]
	public abstract class SkeletonUtilityConstraint : MonoBehaviour {
		protected SkeletonUtilityBone utilBone;
		protected SkeletonUtility skeletonUtility;

		/// <summary>
		/// Precondition: a SkeletonUtility must exist on this object or an ancestor, because the
		/// lookup result is used without a null check.
		/// </summary>
		protected virtual void OnEnable () {
			this.utilBone = this.GetComponent<SkeletonUtilityBone>();
			this.skeletonUtility = this.transform.GetComponentInParent<SkeletonUtility>();
			this.skeletonUtility.RegisterConstraint(this);
		}

		protected virtual void OnDisable () {
			this.skeletonUtility.UnregisterConstraint(this);
		}

		public abstract void DoUpdate();
	}
}
