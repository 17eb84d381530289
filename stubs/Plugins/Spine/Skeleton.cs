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
		public float Rotation { get; set; }
		public float ScaleX { get; set; } = 1f;
		public float ScaleY { get; set; } = 1f;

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

		public BoneData FindBone(string boneName)
		{
			if (boneName == null) throw new ArgumentNullException("boneName");
			for (int i = 0; i < Bones.Count; i++)
				if (Bones.Items[i].Name == boneName) return Bones.Items[i];
			return null;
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
		public Skeleton Skeleton { get; private set; }
		public Bone Parent { get; private set; }
		public ExposedList<Bone> Children { get; private set; }

		public float X { get; set; }
		public float Y { get; set; }
		public float Rotation { get; set; }
		public float ScaleX { get; set; }
		public float ScaleY { get; set; }

		/// <summary>World transform, set by UpdateWorldTransform: the 2x2 matrix (A B / C D) and the world position.</summary>
		public float A { get; private set; }
		public float B { get; private set; }
		public float C { get; private set; }
		public float D { get; private set; }
		public float WorldX { get; private set; }
		public float WorldY { get; private set; }

		public Bone(BoneData data, Skeleton skeleton, Bone parent)
		{
			if (data == null) throw new ArgumentNullException("data");
			Data = data;
			Skeleton = skeleton;
			Parent = parent;
			Children = new ExposedList<Bone>();
			SetToSetupPose();
		}

		public void SetToSetupPose()
		{
			X = Data.X;
			Y = Data.Y;
			Rotation = Data.Rotation;
			ScaleX = Data.ScaleX;
			ScaleY = Data.ScaleY;
		}

		public void UpdateWorldTransform()
		{
			float r = Rotation * (float)(Math.PI / 180.0);
			float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
			float la = cos * ScaleX, lb = -sin * ScaleY, lc = sin * ScaleX, ld = cos * ScaleY;
			if (Parent == null)
			{
				float sx = Skeleton == null ? 1f : Skeleton.ScaleX, sy = Skeleton == null ? 1f : Skeleton.ScaleY;
				A = la * sx; B = lb * sx; C = lc * sy; D = ld * sy;
				WorldX = X * sx + (Skeleton == null ? 0f : Skeleton.X);
				WorldY = Y * sy + (Skeleton == null ? 0f : Skeleton.Y);
				return;
			}
			Bone p = Parent;
			WorldX = p.A * X + p.B * Y + p.WorldX;
			WorldY = p.C * X + p.D * Y + p.WorldY;
			A = p.A * la + p.B * lc;
			B = p.A * lb + p.B * ld;
			C = p.C * la + p.D * lc;
			D = p.C * lb + p.D * ld;
		}

		public override string ToString() { return Data.Name; }
	}

	public class Skeleton
	{
		public SkeletonData Data { get; private set; }
		public ExposedList<Bone> Bones { get; private set; }
		public float X { get; set; }
		public float Y { get; set; }
		public float ScaleX { get; set; } = 1f;
		public float ScaleY { get; set; } = 1f;
		public float Time { get; set; }

		public Skeleton(SkeletonData data)
		{
			if (data == null) throw new ArgumentNullException("data");
			Data = data;
			Bones = new ExposedList<Bone>(data.Bones.Count);
			for (int i = 0; i < data.Bones.Count; i++)
			{
				BoneData bd = data.Bones.Items[i];
				Bone parent = bd.Parent == null ? null : Bones.Items[bd.Parent.Index];
				Bone bone = new Bone(bd, this, parent);
				if (parent != null) parent.Children.Add(bone);
				Bones.Add(bone);
			}
			UpdateWorldTransform();
		}

		public Bone FindBone(string boneName)
		{
			if (boneName == null) throw new ArgumentNullException("boneName");
			for (int i = 0; i < Bones.Count; i++)
				if (Bones.Items[i].Data.Name == boneName) return Bones.Items[i];
			return null;
		}

		public void SetToSetupPose() { SetBonesToSetupPose(); }

		public void SetBonesToSetupPose()
		{
			for (int i = 0; i < Bones.Count; i++) Bones.Items[i].SetToSetupPose();
		}

		/// <summary>Bones are in parent-first order, so one pass updates every world transform.</summary>
		public void UpdateWorldTransform()
		{
			for (int i = 0; i < Bones.Count; i++) Bones.Items[i].UpdateWorldTransform();
		}

		public void Update(float delta) { Time += delta; }
	}
}
