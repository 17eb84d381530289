/*
 * Keeps the agent loosely near a target using two distance thresholds. Once the target is farther
 * than hoverDistance, the agent picks one random point around the target and travels to it every
 * frame. It stops once it comes within hoverDistance times SatisfactionDistancePercentage. The gap
 * between the two thresholds keeps it from switching between moving and stopping at a single
 * boundary. The task never finishes on its own, and OnEnd halts the movement component.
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
    [TaskDescription("Hover around target")]
    [TaskCategory("Belvaren/Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=9")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WanderIcon.png")]
    public class Hover : BaseMovementTask
    {
        [Tooltip("If the target's further away, go after it")]
        public SharedFloat hoverDistance=20f;

        [Tooltip("Moves to moveDistance * this = distance when started to follow.")]
        public SharedFloat SatisfactionDistancePercentage=0.5f;

        [Tooltip("The target to hover around")]
        public SharedTargetInterface Target;

        /// <summary>
        /// Set from the frame the target is found too far away until the agent comes within the
        /// inner radius; OnStart clears it so each run begins without a chase.
        /// </summary>
        private bool _isFollowing;
        private Vector3 _targetPosition;

        public override void OnAwake()
        {
            base.OnAwake();
        }

        // Called to initialize this task
        // A task is in the initialized state if the task is constructed, OnReset was called, or OnEnd was called
        public override void OnStart()
        {
            base.OnStart();
            _isFollowing = false;
        }

        // The task will execute until it returns success or failure instead of continuing to return running
        public override TaskStatus OnUpdate()
        {
            // Squared distances avoid a square root. With hoverDistance 20 and percentage 0.5,
            // this is 400 and the inner bound is 400 * 0.25 = 100, so the agent stops inside 10
            // units and starts following beyond 20.
            var dist2 = hoverDistance.Value*hoverDistance.Value;
            var distSqr = (Target.Value.Position - MyInterface.Value.Position).sqrMagnitude;
            if (distSqr < dist2 * SatisfactionDistancePercentage.Value * SatisfactionDistancePercentage.Value)
            {
                _isFollowing = false;
                Stop();
            }

            if (!_isFollowing && distSqr > dist2)
            {
                _isFollowing = true;
                // Picked once per chase, up to hoverDistance * percentage (10 in the example) from
                // the target; the circle has z = 0, so only x and y are offset, and the point is
                // not refreshed if the target moves during the chase.
                _targetPosition = (hoverDistance.Value * SatisfactionDistancePercentage.Value) * (Vector3)Random.insideUnitCircle + Target.Value.Position;

            }

            if (_isFollowing)
            {
                SetDestination(_targetPosition);
            }
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            _movementBase.Stop();
        }
    }
}
