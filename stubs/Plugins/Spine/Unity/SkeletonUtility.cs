// Stand-in for Spine-Unity's SkeletonUtility (runs registered constraints after each animation update) and SkeletonUtilityBone.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonUtility : MonoBehaviour
	{
		public SkeletonRenderer skeletonRenderer;
		[NonSerialized] public ISkeletonAnimation skeletonAnimation;
		[NonSerialized] public List<SkeletonUtilityConstraint> utilityConstraints = new List<SkeletonUtilityConstraint>();

		void OnEnable()
		{
			if (skeletonRenderer == null) skeletonRenderer = GetComponent<SkeletonRenderer>();
			skeletonAnimation = skeletonRenderer as ISkeletonAnimation;
			if (skeletonAnimation != null)
			{
				skeletonAnimation.UpdateWorld -= UpdateWorld;
				skeletonAnimation.UpdateWorld += UpdateWorld;
			}
		}

		void OnDisable()
		{
			if (skeletonAnimation != null) skeletonAnimation.UpdateWorld -= UpdateWorld;
		}

		public void RegisterConstraint(SkeletonUtilityConstraint constraint)
		{
			if (!utilityConstraints.Contains(constraint)) utilityConstraints.Add(constraint);
		}

		public void UnregisterConstraint(SkeletonUtilityConstraint constraint)
		{
			utilityConstraints.Remove(constraint);
		}

		/// <summary>
		/// Only the registered, enabled constraints run here; Spine-Unity's SkeletonUtility also
		/// drives its SkeletonUtilityBone objects from the animation's update events.
		/// </summary>
		private void UpdateWorld(ISkeletonAnimation animated)
		{
			foreach (SkeletonUtilityConstraint c in utilityConstraints.ToArray())
				if (c != null && c.enabled) c.DoUpdate();
		}
	}

	public class SkeletonUtilityBone : MonoBehaviour
	{
		public string boneName;
		[NonSerialized] public Bone bone;
	}
}
