/*
 * Triggers the agent's active ability once it is fully charged. It derives from Action directly
 * rather than BaseActionTask, declares its own MyInterface, and rereads it on every update instead
 * of caching anything in OnStart.
 */
using System;
using System.Threading.Tasks;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskCategory("Belvaren")]
    public class UseActiveAbility : Action
    {
        public SharedTargetInterface MyInterface;
        /// <summary>
        /// When true, the task keeps running while the ability charges. When false, it fails at
        /// once if the ability is not ready.
        /// </summary>
        public bool RunUntilUse = false;

        public override void OnStart()
        {
        }

        public override TaskStatus OnUpdate()
        {
            if (MyInterface.Value == null || MyInterface.Value.AsEntityInterface == null || MyInterface.Value.AsEntityInterface.ActiveAbilityController == null)
                return TaskStatus.Failure;

            // Apply is reached only when progress is 1.0 or more.
            if (MyInterface.Value.AsEntityInterface.ActiveAbilityController.ActiveAbilityProgress < 1.0f)
                return RunUntilUse ? TaskStatus.Running : TaskStatus.Failure;

            MyInterface.Value.AsEntityInterface.ActiveAbilityController.Apply();
            return TaskStatus.Success;
        }
    }
}
