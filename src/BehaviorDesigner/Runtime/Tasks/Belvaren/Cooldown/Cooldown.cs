/*
 * Succeeds once CooldownTime has passed since startTime. Time spent paused is added back to
 * startTime, so pauses don't count toward the cooldown.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Cooldown
{
	[TaskDescription("Check if this cooldown is done.")]
	[TaskIcon("{SkinColor}WaitIcon.png")]
	public class Cooldown : Conditional
	{
		[Tooltip("The amount of time it takes for the cooldown to complete")]
		public SharedFloat CooldownTime = 1.0f;

		public bool ZeroAtAwake = true;
		private float startTime = 0;
		private float pauseTime = 0;

		public override void OnAwake() {
			base.OnAwake();

			// Backdating startTime by the cooldown lets the first checks pass at once. For
			// example, awake at time 5 with a cooldown of 1 sets startTime to 4, so any update
			// after time 5 succeeds.
			if (this.ZeroAtAwake) {
				this.startTime = Time.time - this.CooldownTime.Value;
			} else {
				this.startTime = Time.time;
			}
		}

		public void Reset() {
			this.startTime = Time.time;
		}

		// Called when the task is updated. Use to perform the actions of the task.
		public override TaskStatus OnUpdate() {
			if (this.startTime + CooldownTime.Value < Time.time) {
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}

		// Pause.
		public override void OnPause(bool paused) {
			if (paused) {
				this.pauseTime = Time.time;
			} else {
				startTime += (Time.time - pauseTime);
			}
		}

		public override void OnReset() {
			// A zero startTime means the cooldown reads as done whenever Time.time exceeds
			// CooldownTime.
			this.startTime = 0;
		}
	}
}
