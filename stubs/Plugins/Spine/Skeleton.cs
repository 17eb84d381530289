// Stand-in for Spine's skeleton runtime (SkeletonData, BoneData, Animation, Skeleton, Bone): named bones in data, animations as names with a duration.
using System;

namespace Spine
{
	public class BoneData
	{
		public int Index { get; private set; }
		public string Name { get; private set; }
		public BoneData Parent { get; private set; }
		public float X { get; set; }
		public float Y { get; set; }

		/// <summary>
		/// A negative index is accepted here, whereas Spine's BoneData throws an ArgumentException.
		/// </summary>
		public BoneData(int index, string name, BoneData parent)
		{
			if (name == null) throw new ArgumentNullException("name");
			Index = index;
			Name = name;
			Parent = parent;
		}

		public override string ToString() { return Name; }
	}

	public class Animation
	{
		public string Name { get; private set; }
		public float Duration { get; set; }

		public Animation(string name, float duration)
		{
			if (name == null) throw new ArgumentNullException("name");
			Name = name;
			Duration = duration;
		}

		public override string ToString() { return Name; }
	}

	public class SkeletonData
	{
		public string Name { get; set; }
		public ExposedList<BoneData> Bones { get; private set; }
		public ExposedList<Animation> Animations { get; private set; }

		public SkeletonData()
		{
			Bones = new ExposedList<BoneData>();
			Animations = new ExposedList<Animation>();
		}

		public Animation FindAnimation(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException("animationName");
			for (int i = 0; i < Animations.Count; i++)
				if (Animations.Items[i].Name == animationName) return Animations.Items[i];
			return null;
		}

		public override string ToString() { return Name ?? base.ToString(); }
	}

	public class Bone
	{
		public BoneData Data { get; private set; }
		public Bone Parent { get; private set; }
		public ExposedList<Bone> Children { get; private set; }

		public float X { get; set; }
		public float Y { get; set; }

		public Bone(BoneData data, Bone parent)
		{
			if (data == null) throw new ArgumentNullException("data");
			Data = data;
			Parent = parent;
			Children = new ExposedList<Bone>();
			SetToSetupPose();
		}

		/// <summary>
		/// Only X and Y return to the setup pose here; Spine's Bone also resets rotation, scale and
		/// shear.
		/// </summary>
		public void SetToSetupPose()
		{
			X = Data.X;
			Y = Data.Y;
		}

		public override string ToString() { return Data.Name; }
	}

	public class Skeleton
	{
		public SkeletonData Data { get; private set; }
		public ExposedList<Bone> Bones { get; private set; }
		public float Time { get; set; }

		/// <summary>
		/// Only the bones are built here; Spine's Skeleton also creates slots and constraints and
		/// builds its update cache.
		/// </summary>
		public Skeleton(SkeletonData data)
		{
			if (data == null) throw new ArgumentNullException("data");
			Data = data;
			Bones = new ExposedList<Bone>(data.Bones.Count);
			for (int i = 0; i < data.Bones.Count; i++)
			{
				BoneData bd = data.Bones.Items[i];
				Bone parent = bd.Parent == null ? null : Bones.Items[bd.Parent.Index];
				Bone bone = new Bone(bd, parent);
				if (parent != null) parent.Children.Add(bone);
				Bones.Add(bone);
			}
		}

		public Bone FindBone(string boneName)
		{
			if (boneName == null) throw new ArgumentNullException("boneName");
			for (int i = 0; i < Bones.Count; i++)
				if (Bones.Items[i].Data.Name == boneName) return Bones.Items[i];
			return null;
		}

		public void Update(float delta) { Time += delta; }
	}
}
