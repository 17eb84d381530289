// Stand-in for Spine-Unity's SkeletonDataAsset: declares bone names and animations (names, durations; 1 s by default) instead of exported data.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject
	{
		/// <summary>Bone names; the first is the root, the others are its children. Empty: one bone, "root".</summary>
		public List<string> boneNames = new List<string>();
		public List<string> animationNames = new List<string>();
		/// <summary>Durations of animationNames by index; a missing entry means 1 second.</summary>
		public List<float> animationDurations = new List<float>();

		[NonSerialized] private SkeletonData skeletonData;

		public void Clear() { skeletonData = null; }

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (skeletonData != null) return skeletonData;
			SkeletonData data = new SkeletonData();
			data.Name = name;
			if (boneNames == null || boneNames.Count == 0) data.Bones.Add(new BoneData(0, "root", null));
			else
				for (int i = 0; i < boneNames.Count; i++)
					data.Bones.Add(new BoneData(i, boneNames[i] ?? "", i == 0 ? null : data.Bones.Items[0]));
			if (animationNames != null)
				for (int i = 0; i < animationNames.Count; i++)
				{
					if (string.IsNullOrEmpty(animationNames[i])) continue;
					float duration = animationDurations != null && i < animationDurations.Count ? animationDurations[i] : 1f;
					data.Animations.Add(new Animation(animationNames[i], duration));
				}
			skeletonData = data;
			return data;
		}
	}
}
