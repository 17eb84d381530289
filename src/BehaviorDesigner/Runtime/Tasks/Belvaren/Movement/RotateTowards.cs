using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using SharedInt = BehaviorDesigner.Runtime.SharedInt;
using SharedFloat = BehaviorDesigner.Runtime.SharedFloat;
using SharedBool = BehaviorDesigner.Runtime.SharedBool;
using SharedGameObject = BehaviorDesigner.Runtime.SharedGameObject;
using SharedGameObjectList = BehaviorDesigner.Runtime.SharedGameObjectList;
using SharedVector2 = BehaviorDesigner.Runtime.SharedVector2;
using SharedVector3 = BehaviorDesigner.Runtime.SharedVector3;
using SharedRotation = BehaviorDesigner.Runtime.SharedRotation;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    [TaskDescription("Rotates towards the specified rotation. The rotation can either be specified by a transform or rotation. If the transform is used then the rotation will not be used.")]
    [TaskCategory("Belvaren/Movement")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}RotateTowardsIcon.png")]
    public class RotateTowards : BaseMovementTask
    {
        [Tooltip("The agent is done rotating when the angle is less than this value")]
        public SharedFloat epsilon = 0.5f;
        [Tooltip("The Target Interfacea that the agent is rotating towards")]
        public SharedTargetInterface target;
        [Tooltip("If target is null then use the target look position")]
        public SharedVector2 targetLookPosition;
        public bool ReturnSuccessOnDone=true;
        /// <summary>
        /// MinAngle and MaxAngle are in degrees, measured from the facing recorded in OnAwake.
        /// </summary>
        public bool UseRotationRestriction;
        public bool ReturnFailureOnBeyondAngle;
        public float MinAngle;
        public float MaxAngle;
        private Vector2 _startingForward;

        public override void OnAwake()
        {
            base.OnAwake();
            // The restriction reference is taken once at awake, not at each start.
            if (MyInterface.Value != null) _startingForward = MyInterface.Value.Facing;
        }

        public override void OnStart()
        {
            base.OnStart();
            if (target.Value == null||_movementBase==null)
            {
                return;
            }
        }

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();
            var ownerTransform = Owner.transform;
            // Draws the allowed arc relative to the transform's current z rotation.
            GizmoUtilities.DrawGizmoArc(ownerTransform.position, ownerTransform.rotation.eulerAngles.z+MinAngle, ownerTransform.rotation.eulerAngles.z + MaxAngle, Color.red, 5, 5, 8);
        }

        // The task will execute until it returns success or failure instead of continuing to return Running
        public override TaskStatus OnUpdate()
        {
            // The task is a failure if there is no target
            if (MyInterface.Value == null || _movementBase == null)
            {
                return TaskStatus.Failure;
            }

            var delta = Target();
            if (UseRotationRestriction)
            {
                // Vector2.Angle is unsigned (0 to 180), so a direction on either side of the
                // starting facing gives the same angle.
                var angle = Vector2.Angle(_startingForward, delta);
                if (angle < MinAngle || angle > MaxAngle)
                {
                    if (ReturnFailureOnBeyondAngle) return TaskStatus.Failure;
                    // Out-of-range directions are clamped unless ReturnFailureOnBeyondAngle is
                    // set.
                    angle = Mathf.Clamp(angle, MinAngle,MaxAngle);
                        // Builds a unit vector at the clamped angle from the starting facing,
                        // on the same side as the target direction.
                        var side = Mathf.Sign(Vector2.SignedAngle(_startingForward, delta));
                        delta = (Vector2)(Quaternion.Euler(0, 0, side * angle) * _startingForward.normalized);
                }
            }

            // Rotate towards the target
            _movementBase.SetLookRotation(delta, false);

            // If the Angle between mySelf and target is close enough to the point then the task is done
            if (ReturnSuccessOnDone&&Mathf.Abs(Vector2.Angle(MyInterface.Value.Facing, delta)) < epsilon.Value)
            {
                return TaskStatus.Success;
            }

            // The task is not done yet
            return TaskStatus.Running;
        }

        // When the task is done reset any fields that should be reinitialized
        public override void OnEnd()
        {
            base.OnEnd();
            _movementBase.SetLookRotation(Vector2.zero, false);
        }

        protected virtual Vector2 Target()
        {
            // Without a target, this aims at targetLookPosition. The z component is dropped in
            // both cases.
            return target.Value == null ? targetLookPosition.Value - (Vector2)MyInterface.Value.Position : (Vector2)(target.Value.Position - MyInterface.Value.Position);
        }
    }
}
