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
    /// <summary>
    /// Turns the agent back to the facing recorded in OnAwake and succeeds once within
    /// rotationEpsilon degrees of it.
    /// </summary>
    [TaskDescription("Resets the objects rotation to its initial angle")]
    [TaskCategory("Belvaren/Movement")]
    public class ResetRotation : BaseMovementTask
    {
        [Tooltip("The agent is done rotating when the angle is less than this value")]
        public SharedFloat rotationEpsilon = 5f;

        private Vector2 _initialFacing;

        public override void OnAwake()
        {
            base.OnAwake();

            if (MyInterface.Value != null)
            {
                // Recorded once in OnAwake, not per start, so every run of the task returns to the
                // same facing. If there is no interface at awake, the facing stays at zero.
                _initialFacing = MyInterface.Value.Facing;
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // This runs whether the task succeeded or was interrupted.
            _movementBase.SetLookRotation(Vector2.zero, false);
        }

        // The task will execute until it returns success or failure instead of continuing to return Running
        public override TaskStatus OnUpdate()
        {
            // The task is a failure if there is no target
            if (MyInterface.Value == null || _movementBase == null)
            {
                return TaskStatus.Failure;
            }

            // Rotate towards the target
            _movementBase.SetLookRotation(_initialFacing, false);

            // If the Angle between mySelf and target is close enough to the point then the task is done
            if (Angle(MyInterface.Value.Facing, _initialFacing) < rotationEpsilon.Value)
            {
                return TaskStatus.Success;
            }

            // The task is not done yet
            return TaskStatus.Running;
        }

        // Helper methods to return the angle between lhs and rhs.
        private float Angle(Vector2 lhs, Vector2 rhs)
        {
            // Atan2(x, y) measures each heading from the +Y axis; 57.29578 converts radians to
            // degrees.
            return Mathf.Abs(Mathf.DeltaAngle(Mathf.Atan2(lhs.x, lhs.y) * 57.29578f, Mathf.Atan2(rhs.x, rhs.y) * 57.29578f));
        }
    }
}
