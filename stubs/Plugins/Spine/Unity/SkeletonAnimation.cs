// Stand-in for Spine-Unity's SkeletonAnimation: a SkeletonRenderer with an AnimationState advanced each Update.
using System;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation, IAnimationStateComponent
	{
		[NonSerialized] public AnimationState state;

		public event UpdateBonesDelegate UpdateLocal;
		public event UpdateBonesDelegate UpdateWorld;
		public event UpdateBonesDelegate UpdateComplete;

		[SerializeField] protected string _animationName;
		public bool loop;
		public float timeScale = 1f;

		public AnimationState AnimationState { get { return state; } }

		public override void ClearState()
		{
			base.ClearState();
			if (state != null) state.ClearTracks();
		}

		protected override void OnSkeletonBuilt()
		{
			state = new AnimationState(skeleton.Data);
			if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
		}

		/// <summary>
		/// Advances the skeleton and its animation state by Time.deltaTime (times timeScale), then raises the bone events.
		/// (Spine's Update(float) overload is left out: the stand-in's message lookup would take it for the Update message.)
		/// </summary>
		public virtual void Update()
		{
			float deltaTime = Time.deltaTime;
			if (!valid) return;
			deltaTime *= timeScale;
			skeleton.Update(deltaTime);
			state.Update(deltaTime);
			if (UpdateLocal != null) UpdateLocal(this);
			if (UpdateWorld != null) UpdateWorld(this);
			if (UpdateComplete != null) UpdateComplete(this);
		}
	}
}
