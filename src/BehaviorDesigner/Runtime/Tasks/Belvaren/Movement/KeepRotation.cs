/*
 * Holds the agent's facing fixed at what it was when the task started, re-applying it on every
 * update. It always reports Running, so something above it in the tree has to end it.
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
    [TaskCategory("Belvaren/Movement")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}RotateTowardsIcon.png")]
    public class KeepRotation : BaseMovementTask
    {
        /// <summary>
        /// Captured in OnStart from the entity interface, so each restart locks in the facing at
        /// that moment.
        /// </summary>
        private Vector2 _facing;

        public override void OnStart()
        {
            base.OnStart();
            _facing = MyInterface.Value.AsEntityInterface.Facing;
        }

        public override TaskStatus OnUpdate()
        {
            base.OnUpdate();
            _movementBase.SetLookRotation(_facing, false);
            return TaskStatus.Running;
        }
    }
}
