// Stand-in for Spine-Unity's SkeletonRenderer: builds the Skeleton from its SkeletonDataAsset; nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent
	{
		public delegate void SkeletonRendererDelegate(SkeletonRenderer skeletonRenderer);

		/// <summary>Raised each time the skeleton is (re)built by Initialize.</summary>
		public event SkeletonRendererDelegate OnRebuild;

		public SkeletonDataAsset skeletonDataAsset;

		[NonSerialized] public bool valid;
		[NonSerialized] public Skeleton skeleton;

		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

		public Skeleton Skeleton
		{
			get
			{
				Initialize(false);
				return skeleton;
			}
		}

		public virtual void Awake()
		{
			Initialize(false);
		}

		public virtual void ClearState()
		{
			valid = false;
			skeleton = null;
		}

		/// <summary>Builds the skeleton (again if overwrite) from the data asset; without one it stays invalid.</summary>
		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			ClearState();
			if (skeletonDataAsset == null)
			{
				Debug.LogError("Missing SkeletonData asset.", this);
				return;
			}
			SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
			if (data == null) return;
			valid = true;
			skeleton = new Skeleton(data);
			OnSkeletonBuilt();
			if (OnRebuild != null) OnRebuild(this);
		}

		/// <summary>Called by Initialize after a new skeleton is built, before OnRebuild.</summary>
		protected virtual void OnSkeletonBuilt() { }

		public virtual void LateUpdate() { }
	}
}
