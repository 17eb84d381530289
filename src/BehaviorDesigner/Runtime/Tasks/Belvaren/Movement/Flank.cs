/*
 * Steers an agent into a distance band around a target, as a Behavior Designer task. Each update
 * first checks line of sight, and an unseen target is simply pathed to. A seen target between
 * minDistance and maxDistance makes the agent stop. Outside that band, the agent is sent to the
 * band's midpoint on the side of the target it already occupies. After a flank destination is
 * issued, further updates are skipped for TIME_OUT_TIME. OnEnd halts the movement base so the
 * agent does not keep moving after the task finishes.
 */
using Pathfinding;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    [TaskDescription("Follow the target specified using RichAI.")]
    [TaskCategory("Belvaren/Movement")]
    [TaskIcon("Assets/Behavior Designer Tactical/Editor/Icons/{SkinColor}FlankIcon.png")]
    public class Flank : BaseMovementTask
    {
        /// <summary>
        /// Throttle interval in seconds. It is also the lifetime of the debug circle, so each
        /// marker lasts until the next destination can be set.
        /// </summary>
        const float TIME_OUT_TIME = .1f;
        /// <summary>
        /// Time.time of the last issued flank destination, starting at 0. The unseen-target and
        /// stop branches do not update it, so those run again on every update.
        /// </summary>
        float _lastTime;


        [Tooltip("The GameObject that the agent is following")]
        public SharedTargetInterface target;
        [Tooltip("Start moving towards the target if the target is further than the specified distance")]
        public SharedFloat maxDistance = 2;
        [Tooltip("Start moving away from the target if the target is closer than the specified distance")]
        public SharedFloat minDistance = 1;
        [Tooltip("Start moving to reach the middle angle if the target's relative looking angle is less than the specifier angle [0,180]")]
        public SharedFloat minAngle = 30;
        [Tooltip("Start moving to reach the middle angle if the target's relative looking angle is more than the specifier angle [0,180]")]
        public SharedFloat maxAngle = 150;
        [Tooltip("If true, will always check angle range, regardless of the distance, yielding much smoother flanking movement.")]
        public SharedBool alwaysCheckAngle = false;



        public override void OnStart()
        {
            base.OnStart();
        }


        public override TaskStatus OnUpdate()
        {
            var needToFlank = false;
            var needAngleFlank = false;
            if (TIME_OUT_TIME > Time.time - _lastTime)
            {
                return TaskStatus.Running;
            }

            var targetPosition2D = (Vector2) target.Value.Position;
            // Sight is tested on the 2D position. Without it, the ring point could be behind
            // cover, so the agent heads straight for the target instead.
            var canSeeTarget = SeesPoint(targetPosition2D);
            if (canSeeTarget == false)
            {
                SetDestination(target.Value.Position);
                return TaskStatus.Running;
            }


            var currentPosition2D = (Vector2) MyInterface.Value.Position;
            var destination = currentPosition2D;

            var requiredDistance = -1f;
            var toAgentVector = currentPosition2D - targetPosition2D;
            var squareDistance = toAgentVector.sqrMagnitude;
            // Squared distances avoid a square root. With min 1 and max 2, an agent 3 units away
            // gives 9 > 4, so requiredDistance becomes 1.5.
            if (squareDistance < minDistance.Value * minDistance.Value
                || squareDistance > maxDistance.Value*maxDistance.Value)
            {
                requiredDistance = (maxDistance.Value + minDistance.Value)/2;
                needToFlank = true;
            }

            
            // Vector2.SignedAngle returns -180 to 180 degrees, so the rotation below turns from
            // Facing towards the side the agent is on.
            var currentAngle = Vector2.SignedAngle((Vector2) target.Value.Facing, toAgentVector);


            if (needToFlank || needAngleFlank)
            {
                // Rotating Facing about z by the signed angle turns it onto the target-to-agent
                // direction. The point therefore lies on the agent's current side, at
                // requiredDistance times Facing's length from the target transform.
                destination = (target.Value.ObjectTransform).position 
                    + Quaternion.Euler(0,0, currentAngle) 
                    * target.Value.Facing * requiredDistance;


                DebugUtilities.DrawCircle(destination, TIME_OUT_TIME, Color.red, 2);

                SetDestination(destination);
                // Starting the throttle only here means a freshly set path is not recomputed for
                // TIME_OUT_TIME seconds.
                _lastTime = Time.time;
            }
            else
            {
                // Inside the band the agent halts instead of keeping an old destination.
                Stop();
            }

            return TaskStatus.Running;
        }



        public override void OnEnd()
        {
            base.OnEnd();
            _movementBase.Stop();
        }

        public override void OnReset()
        {
            base.OnReset();
        }
    }
}
