/*
 * Walks the agent through a list of waypoints, starting at the one nearest its position and
 * pausing for waypointPauseDuration at each. After the pause it picks the next waypoint either in
 * order or at random. While travelling, SetDestination is called every frame, and the task reports
 * Running indefinitely. waypointReachedTime holds the negative pause duration as a marker meaning
 * no arrival has been recorded yet.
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
    [TaskDescription("Patrol around the specified waypoints using A* Pathfinding Project.")]
    [TaskCategory("Belvaren/Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=7")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}PatrolIcon.png")]
    public class Patrol : BaseMovementTask
    {
        [Tooltip("The waypoints to move to")]
        public SharedVector3List waypoints;
        [Tooltip("Should the agent patrol the waypoints randomly?")]
        public SharedBool randomPatrol = false;
        [Tooltip("The length of time that the agent should pause when arriving at a waypoint")]
        public SharedFloat waypointPauseDuration = 0;

        /// <summary>
        /// Index into waypoints of the current destination; OnStart sets it to the nearest
        /// waypoint.
        /// </summary>
        private int waypointIndex;
        private float waypointReachedTime;

        // Cache the starting index and waypointIndex
        public override void OnStart()
        {
            base.OnStart();

            // Find the closest waypoint
            float distance = float.PositiveInfinity;
            float sqrDistance;
            for (int i = 0; i < waypoints.Value.Count; ++i)
            {
                // Squared distances give the same ordering as real distances without a square
                // root; on a tie the earlier index is kept because the comparison is strict.
                if ((sqrDistance = (MyInterface.Value.Position - waypoints.Value[i]).sqrMagnitude) < distance)
                {
                    distance = sqrDistance;
                    waypointIndex = i;
                }
            }
            // Sets the marker meaning no arrival is recorded yet; OnUpdate compares against this
            // exact value.
            waypointReachedTime = -waypointPauseDuration.Value;
            Stop();
        }

        // The task will execute until it returns success or failure instead of continuing to return running
        public override TaskStatus OnUpdate()
        {
            if (HasArrived())
            {
                _movementBase.Stop();
                // True only on the first frame at the waypoint, so the pause start is recorded
                // once and later frames keep the original time.
                if (waypointReachedTime == -waypointPauseDuration.Value)
                {
                    waypointReachedTime = Time.time;
                }
                // Example: arriving at Time.time 10 with a pause of 2 releases the agent on the
                // first frame where Time.time is 12 or more.
                if (waypointReachedTime + waypointPauseDuration.Value <= Time.time)
                {
                    if (randomPatrol.Value)
                    {
                        if (waypoints.Value.Count == 1)
                        {
                            waypointIndex = 0;
                        }
                        else
                        {
                            var newWaypointIndex = waypointIndex;
                            // Rerolls until the pick differs from the current index, so a random
                            // patrol never picks the same waypoint twice in a row; a single
                            // waypoint is handled above, where no different pick exists.
                            while (newWaypointIndex == waypointIndex)
                            {
                                newWaypointIndex = UnityEngine.Random.Range(0, waypoints.Value.Count);
                            }
                            waypointIndex = newWaypointIndex;
                        }
                    }
                    else
                    {
                        // Wraps back to the start, so with 3 waypoints index 2 becomes 0.
                        waypointIndex = (waypointIndex + 1) % waypoints.Value.Count;
                    }
                    SetDestination(Target());

                    // Re-arms the marker so the next arrival starts a fresh pause.
                    waypointReachedTime = -waypointPauseDuration.Value;
                }
            }
            else
            {
                SetDestination(Target());
            }

            // Enemy handles patrolling behavior seperately; returning Running continuously is fine.
            return TaskStatus.Running;
        }

        private Vector3 Target()
        {
            return waypoints.Value[waypointIndex];
        }

        // Reset the public variables
        public override void OnReset()
        {
            base.OnReset();

            // Restores the inspector defaults and clears the waypoint list.
            randomPatrol = false;
            waypointPauseDuration = 0;
            waypoints = null;
        }

        /// <summary>
        /// Overrides the base gizmo drawing with nothing.
        /// </summary>
        public override void OnDrawGizmos()
        {

        }
    }
}
