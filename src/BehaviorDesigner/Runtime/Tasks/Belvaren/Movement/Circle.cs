/*
 * Orbit action that moves the agent around a target, or around targetCenter when the target is
 * null, one step at a time. Each time the last destination is reached, it picks a point
 * rotationSpeed degrees further around the circle. The radius is the agent's current distance,
 * kept within minDistance..distance. The direction may flip at random, with one roll every
 * ChangeDirectionAccumulatedTime seconds. The task returns Running while it works, and Failure
 * without an interface or movement base.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Belvaren;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    [TaskDescription("Circles around target")]
    [TaskCategory("Belvaren/Movement")]
    public class Circle : BaseMovementTask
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
        /// <summary>
        /// Either +1 or -1; multiplies rotationSpeed to choose the orbit direction.
        /// </summary>
        private float rotationSign = 1;

        [Tooltip("The time after which we random roll the direction change")]
        public SharedFloat ChangeDirectionAccumulatedTime = 1f;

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
            if (ChangeDirectionProbability > 0)
            {
                _accumulatedDeltaTime += Time.deltaTime;
                if (_accumulatedDeltaTime > ChangeDirectionAccumulatedTime.Value)
                {
                    // Subtracting the period instead of zeroing keeps the leftover time; with a 1
                    // s period and 1.2 s accumulated, the next roll comes 0.8 s later.
                    _accumulatedDeltaTime -= ChangeDirectionAccumulatedTime.Value;
                    if (UnityEngine.Random.value <= ChangeDirectionProbability)
                        rotationSign = -rotationSign;
                }
            }

            // With a null target, targetCenter is used as the center of the orbit.
            Vector2 center = target.Value != null ? (Vector2)target.Value.Position : targetCenter.Value;
            float orbitDistance = Vector2.Distance(MyInterface.Value.Position, center);
            if (orbitDistance > distance.Value || orbitDistance < minDistance.Value)
            {
                // A distance outside the band snaps to its middle; for example minDistance 2 and
                // distance 6 give a radius of 4.
                orbitDistance = (distance.Value + minDistance.Value)/2f;
            }

            if (HasArrived())
            {
                

                // The agent's current angle around the center plus one step; for example at 30
                // degrees, with speed 10 and sign -1, the next point lies at 20 degrees.
                _currentAngle = ((Vector2)MyInterface.Value.Position - center).ToAngleDegrees() + rotationSpeed.Value * rotationSign;
                _step++;

                Vector2 position = (Quaternion.Euler(0f, 0f, _currentAngle) * Vector2.right) * orbitDistance;

                if (target.Value != null)
                {
                    position += (Vector2)target.Value.Position;
                } else
                {
                    position += targetCenter.Value;
                }

                _movementBase.SetDestination(position);
            }

            return TaskStatus.Running;
        }
    }
}
