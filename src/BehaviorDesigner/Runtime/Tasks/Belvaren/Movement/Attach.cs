/*
 * Keeps the agent rigidly attached to a target transform. OnStart records the agent's position in
 * the target's local space and its turn relative to the target, and OnUpdate reapplies both every
 * tick. The agent therefore follows the target's moves and turns, and the task always returns
 * Running.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Belvaren;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    [TaskDescription("Attach to the target")]
    [TaskCategory("Belvaren/Movement")]
    public class Attach : BaseActionTask
    {
        [Tooltip("The GameObject that the agent is attaching to")]
        public SharedTargetInterface target;

        private Quaternion relativeRotation;
        private Vector2 relativePosition;

        public override void OnStart()
        {
            base.OnStart();
            relativePosition = target.Value.ObjectTransform.InverseTransformPoint(MyInterface.Value.Position);
            // Compares the two right axes, so only the heading difference between agent and target
            // is kept.
            relativeRotation = Quaternion.FromToRotation(target.Value.ObjectTransform.right, MyInterface.Value.ObjectTransform.right);
        }

        public override TaskStatus OnUpdate()
        {
            MyInterface.Value.ObjectTransform.rotation = target.Value.ObjectTransform.rotation * relativeRotation;
            MyInterface.Value.ObjectTransform.position = target.Value.ObjectTransform.TransformPoint(relativePosition);
            return TaskStatus.Running;
        }
    }
}
