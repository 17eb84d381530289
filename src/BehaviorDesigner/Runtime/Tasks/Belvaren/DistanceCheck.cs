/*
 * Two conditions that compare the 2D distance from the owner to a target against TargetDistance:
 * farther than, nearer than, or strictly between MinDistance and TargetDistance. The target is
 * another target interface in the first and a shared transform in the second. Both compare squared
 * lengths against squared thresholds, so no square root is taken.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren {
	public class DistanceCheck : BaseConditionalTask {
		public enum ComparisonType {
			Greater,
			Less,
			Range
		};

		public SharedTargetInterface TargetInterface;
		public ComparisonType Type;

		public SharedFloat TargetDistance;
		[Tooltip("Used when Type is range, checks if MinDistance < currentDistance < TargetDistance")]
		public SharedFloat MinDistance;

		public override void OnStart() {
		}

		public override TaskStatus OnUpdate() {
			if (CheckDistance()) {
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}

		private bool CheckDistance() {
			// A missing target always fails.
			if (this.TargetInterface.Value == null) {
				return false;
			}

			// The cast to Vector2 drops z, so only the x/y offset counts. For example, offset
			// (3,4,9) gives 25, which passes Less with a TargetDistance of 6 (36).
			float distSqrd = ((Vector2)(MyInterface.Value.Position - this.TargetInterface.Value.Position)).sqrMagnitude;

			switch (Type) {
				case ComparisonType.Greater:
					return distSqrd > TargetDistance.Value * TargetDistance.Value;
				case ComparisonType.Less:
					return distSqrd < TargetDistance.Value * TargetDistance.Value;
				case ComparisonType.Range:
					// Both bounds are strict: a distance equal to either one fails.
					return distSqrd < TargetDistance.Value * TargetDistance.Value && distSqrd > MinDistance.Value * MinDistance.Value;
			}

			// Reached only for a Type value outside the three cases.
			return false;
		}
	}

	public class DistanceTargetInterfaceToTransformCheck : BaseConditionalTask {
		public enum ComparisonType {
			Greater,
			Less,
			Range
		};

		public SharedTransform SharedTargetTransform;
		public ComparisonType Type;

		public SharedFloat TargetDistance;
		[Tooltip("Used when Type is range, checks if MinDistance < currentDistance < TargetDistance")]
		public SharedFloat MinDistance;
        public SharedBool ReturnValueOnNoTransform = false;

        public override void OnStart() {
		}

		public override TaskStatus OnUpdate() {
			if (CheckDistance()) {
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}

		private bool CheckDistance() {
			// With no transform, the result is the configurable ReturnValueOnNoTransform rather
			// than plain failure.
			if (SharedTargetTransform.Value == null) {
                return ReturnValueOnNoTransform.Value;
			}

			float distSqrd = ((Vector2)(MyInterface.Value.Position - this.SharedTargetTransform.Value.position)).sqrMagnitude;

			switch (Type) {
				case ComparisonType.Greater:
					return distSqrd > TargetDistance.Value * TargetDistance.Value;
				case ComparisonType.Less:
					return distSqrd < TargetDistance.Value * TargetDistance.Value;
				case ComparisonType.Range:
					return distSqrd < TargetDistance.Value * TargetDistance.Value && distSqrd > MinDistance.Value * MinDistance.Value;
			}

			return false;
		}
	}
}
