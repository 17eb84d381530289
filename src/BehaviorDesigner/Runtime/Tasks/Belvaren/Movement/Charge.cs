/*
 * Charge action that fixes its goal once at start, taking the target's position or else
 * TargetPosition, and publishes it in OutPosition. It then moves there until arrival and succeeds.
 * With Overcharge set, OnEnd leaves the movement running instead of stopping it, so the agent
 * keeps going after the task ends.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Belvaren;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    [TaskDescription("Charge at the current target position")]
    [TaskCategory("Belvaren/Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class Charge : BaseMovementTask
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedTargetInterface target;
        [Tooltip("Will be used if no target set")]
        public SharedVector2 TargetPosition;

        public SharedVector2 OutPosition;
        public bool Overcharge;

        public override void OnStart()
        {
            base.OnStart();
            if (target.Value != null)
                OutPosition.Value = target.Value.Position;
            else
                OutPosition.Value = TargetPosition.Value;
        }

        public override TaskStatus OnUpdate()
        {
            // The destination is sent again every tick, but it is the position stored at start, so
            // a moving target is not tracked.
            SetDestination(OutPosition.Value);
            if (HasArrived())
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Running;
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();
            if (!Overcharge)
                _movementBase.Stop();
        }
    }
}
