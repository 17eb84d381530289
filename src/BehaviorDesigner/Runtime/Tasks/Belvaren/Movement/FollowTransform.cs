/*
 * Keeps an agent within moveDistance of a Transform or a fallback point, using a start/stop band
 * so it does not jitter at one threshold. The destination comes from the target transform, else
 * MovePosition, else the agent's own position. _isFollowing remembers between updates whether the
 * agent is moving. It is set when the point is unseen or beyond moveDistance, and cleared once the
 * point is seen within moveDistance times SatisfactionDistancePercentage. OnEnd resets the flag
 * and stops.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    [TaskDescription("Follow the target specified using RichAI.")]
    [TaskCategory("Belvaren/Movement")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]

    public class FollowTransform : BaseMovementTask
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedTransform target;
        public bool SucceedOnWithinDistance;
        [Tooltip("Start moving towards the target if the target is further than the specified distance away")]
        public SharedFloat moveDistance = 2;
        [Tooltip("Moves to moveDistance * this = distance when started to follow.")]
        public SharedFloat SatisfactionDistancePercentage = 0.85f;

        public BehaviorDesigner.Runtime.SharedVector3 MovePosition;
       bool _isFollowing = false;

        public override void OnStart()
        {
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            var destination = MyInterface.Value.Position;

            // Unity's overloaded equality makes a destroyed Transform compare equal to null, so a
            // destroyed target falls back to MovePosition.
            if (target != null && target.Value != null)
            {
                destination = target.Value.position;
            }
            else if (MovePosition != null)
            {
                destination = MovePosition.Value;
            }

            // Casting to Vector2 ignores height, so vertical offset never triggers movement.
            var difference = (Vector2)(destination - MyInterface.Value.Position);
            var squareDistance = difference.sqrMagnitude;

            var squareMoveDistance = moveDistance.Value * moveDistance.Value;
            var InView = SeesPoint(destination);

            // If within position and there is a valid path then return success.
            if (InView && squareDistance < (squareMoveDistance * SatisfactionDistancePercentage.Value * SatisfactionDistancePercentage.Value))
            {
                _isFollowing = false;
                Stop();
                if (SucceedOnWithinDistance)
                {
                    return TaskStatus.Success;
                }
                return TaskStatus.Running;
            }
            // Otherwise continue moving towards the target.
            if (!InView || squareDistance > squareMoveDistance)
            {
                _isFollowing = true;
            }

            if (_isFollowing)
                SetDestination(destination);
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();

            // The reset ensures a restarted task begins idle.
            _isFollowing = false;
            Stop();
        }
    }
}
