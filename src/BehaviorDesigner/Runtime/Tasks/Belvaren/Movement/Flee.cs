/*
 * Moves an agent away from a target until it is farther than fleedDistance. Every update it
 * re-aims at a point lookAheadDistance beyond itself, in the direction away from the target.
 * OnUpdate returns Success once the agent is clear, and can return Failure when no path is found.
 * OnEnd stops the movement base.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    [TaskDescription("Flee the target specified using the A* Pathfinding Project.")]
    [TaskCategory("Belvaren/Movement")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FleeIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=4")]

    public class Flee : BaseMovementTask
    {
        [Tooltip("The GameObject that the agent is fleeing from")]
        public SharedTargetInterface target;
        [Tooltip("The agent has fleed when the magnitude is greater than this value")]
        public SharedFloat fleedDistance = 20;
        [Tooltip("The distance to look ahead when fleeing")]
        public SharedFloat lookAheadDistance = 5;

        public bool ReturnFailureOnNoPath = false;

        public override TaskStatus OnUpdate()
        {
            // The comparison is squared, so with fleedDistance 20 the task succeeds once the
            // squared gap passes 400.
            if ((MyInterface.Value.Position - target.Value.Position).sqrMagnitude > fleedDistance.Value * fleedDistance.Value) {
                return TaskStatus.Success;
            }
            var pathSuccess = SetDestination(Target());
            // SetDestination's result only matters when ReturnFailureOnNoPath is set. Otherwise a
            // failed path keeps the task Running.
            if (ReturnFailureOnNoPath && !pathSuccess) {
                return TaskStatus.Failure;
            }
            return TaskStatus.Running;
        }

        // Flee in the opposite direction that the target is in
        private Vector3 Target()
        {
            // Normalizing makes the step exactly lookAheadDistance long, however large the current
            // gap is.
            return MyInterface.Value.Position + (transform.position - target.Value.Position).normalized * lookAheadDistance.Value;
        }

        public override void OnReset()
        {
            base.OnReset();

            // Restores the field defaults and clears the target, so a reused task starts from a
            // known setup.
            fleedDistance = 20;
            lookAheadDistance = 5;
            target = null;
        }

        public override void OnEnd()
        {
            base.OnEnd();

            _movementBase.Stop();
        }
    }
}
