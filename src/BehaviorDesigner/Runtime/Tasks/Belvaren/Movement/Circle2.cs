/*
 * Orbit action that, unlike Circle, steps every tick without waiting for arrival. Each update sets
 * a destination rotationSpeed degrees further around the target, or around targetCenter when no
 * target is set. The radius is the agent's current distance, kept within minDistance..distance.
 * The direction may flip at random once per ChangeDirectionAccumulatedTime seconds.
 * ShouldReturnSuccess makes the task end after one step instead of staying Running.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Belvaren;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    [TaskDescription("Circles around target")]
    [TaskCategory("Belvaren/Movement")]
    public class Circle2 : BaseMovementTask
    {
        [Tooltip("The Target Interface that the agent is rotating around")]
        public SharedTargetInterface target;
        [Tooltip("If target is null then use this position as center")]
        public SharedVector2 targetCenter;

        [Tooltip("The speed in degrees the object will try to achieve")]
        public SharedFloat rotationSpeed;

        [Tooltip("The distance the object will try to maintain")]
        public SharedFloat distance;
        public SharedFloat minDistance;

        public float ChangeDirectionProbability = 0f;
        private float rotationSign = 1;

        [Tooltip("The time after which we random roll the direction change")]
        public SharedFloat ChangeDirectionAccumulatedTime = 1f;
        public SharedBool ShouldReturnSuccess = false;

        private float _currentAngle = 0f;
        private float _accumulatedDeltaTime = 0f;
        private int _step = 0;

        public override void OnStart()
        {
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            if (MyInterface.Value == null || _movementBase == null)
            {
                return TaskStatus.Failure;
            }

            // =============== ROLL (this is done using delta time so can run of list of decorators)
            if (ChangeDirectionProbability > 0)
            {
                // Time accumulates only on ticks where this task runs, and any excess carries
                // over; 1.3 s against a 1 s period leaves 0.3 s.
                _accumulatedDeltaTime += Time.deltaTime;
                if (_accumulatedDeltaTime > ChangeDirectionAccumulatedTime.Value)
                {
                    _accumulatedDeltaTime -= ChangeDirectionAccumulatedTime.Value;
                    if (UnityEngine.Random.value <= ChangeDirectionProbability)
                        rotationSign = -rotationSign;
                }
            }

            // ========= CHANGE OBJECTIVE (make it even so can run 'of list of decorators'
            Vector2 center = target.Value != null ? (Vector2)target.Value.Position : targetCenter.Value;
            float orbitDistance = Vector2.Distance(MyInterface.Value.Position, center);
            if (orbitDistance > distance.Value || orbitDistance < minDistance.Value)
            {
                // A radius outside the band falls back to its middle; for example 3 and 7 give 5.
                orbitDistance = (distance.Value + minDistance.Value)/2f;
            }
            // The angle is measured from where the agent is now, not from the stored
            // _currentAngle, so each step is relative to the agent's real position.
            _currentAngle = ((Vector2)MyInterface.Value.Position - center).ToAngleDegrees() + rotationSpeed.Value * rotationSign;
            _step++;

            Vector2 position = (Quaternion.Euler(0f, 0f, _currentAngle) * Vector2.right) * orbitDistance;

            if (target.Value != null)
            {
                position += (Vector2)target.Value.Position;
            }
            else
            {
                position += targetCenter.Value;
            }

            _movementBase.SetDestination(position);
            
            // Returning Success after one destination lets a parent run the task again, so that
            // each tick makes one step.
            if (ShouldReturnSuccess.Value)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }
}
