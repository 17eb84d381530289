/*
 * Turns the agent continuously at rotationSpeed degrees per second, starting from its current
 * facing. It never finishes on its own.
 */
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
    [TaskDescription("Spins around self")]
    [TaskCategory("Belvaren/Movement")]
    public class Spin : BaseMovementTask
    {
        [Tooltip("The speed in degrees the object will try to achieve")]
        public SharedFloat rotationSpeed;

        private float _currentAngle;

        public override void OnStart()
        {
            base.OnStart();
            // Converts the facing to degrees measured counterclockwise from +x; for example,
            // facing (0, 1) gives 90.
            _currentAngle = Mathf.Atan2(MyInterface.Value.Facing.y,MyInterface.Value.Facing.x)*Mathf.Rad2Deg;
        }

        public override TaskStatus OnUpdate()
        {
            if (MyInterface.Value == null || _movementBase == null)
            {
                return TaskStatus.Failure;
            }

            // The angle builds up in the task instead of being read back from the agent's facing.
            // With speed 90, the example angle becomes 180 after one second, which gives the
            // direction (-1, 0).
            _currentAngle += Time.deltaTime*rotationSpeed.Value;
            Vector2 dir = Quaternion.Euler(0, 0, _currentAngle) * Vector2.right;
            _movementBase.SetLookRotation(dir, false);
            return TaskStatus.Running;
        }
    }
}
