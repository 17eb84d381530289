/*
 * Casts a 2D ray from the owner toward the target and succeeds when nothing on
 * VisionObstructingLayers lies between them.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren {
	[TaskCategory("Belvaren/Conditional")]
	[TaskDescription("Returns success if the target is visible to us. Expensive, use for specialised checks, scanners for constant checks.")]
	public class LinearlyVisible : BaseConditionalTask {
		public LayerMask VisionObstructingLayers;

		[Tooltip("The target whom we're trying to see")]
		public SharedTargetInterface TargetInterface;

		public override TaskStatus OnUpdate() {
			if (this.TargetInterface.Value == null) {
				return TaskStatus.Failure;
			}

			Vector2 dir = this.TargetInterface.Value.Position - MyInterface.Value.Position;
			// The ray length is the exact distance, so obstacles behind the target don't block;
			// the direction is normalized by that same length.
			float magn = dir.magnitude;
			dir /= magn;

			RaycastHit2D hit = Physics2D.Raycast(MyInterface.Value.Position, dir, magn, this.VisionObstructingLayers);
			if (hit.collider == null) {
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
