/*
 * Dash action that picks its goal at start, taking the target's position or else TargetPosition,
 * and stores it in OutPosition. On its first update it asks the entity movement for a boost toward
 * that point, if a boost is available. It returns Success after that one update, whether or not a
 * boost happened.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Belvaren;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    [TaskDescription("Dash at the current target position")]
    [TaskCategory("Belvaren/Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class Dash : BaseMovementTask
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedTargetInterface target;
        [Tooltip("Will be used if no target set")]
        public SharedVector2 TargetPosition;

        public SharedVector2 OutPosition;
        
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
            EntityMovement entityMovement = _movementBase as EntityMovement;
            if(entityMovement.BoostAvailable)
            {
                // The direction is normalized, so only the heading from agent to goal is passed,
                // not the distance.
                entityMovement.Boost((OutPosition.Value - (Vector2)MyInterface.Value.Position).normalized);
            }


            return TaskStatus.Success;
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
