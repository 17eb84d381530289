/*
 * Action that runs a weapon-system tween, chosen by TweenIndex, on the agent's entity interface.
 * OnStart starts the tween, OnUpdate stays Running until it finishes, and OnEnd stops it. Agents
 * without an entity interface skip the start and stop calls.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.Belvaren;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    public class DoTweenShooting : BaseActionTask
    {
        public SharedInt TweenIndex = 0;

        public override void OnStart()
        {
            base.OnStart();
            if (MyInterface.Value.AsEntityInterface != null)
            {
                MyInterface.Value.AsEntityInterface.WeaponSystemManager.StartTween(TweenIndex.Value);
            }
        }

        public override TaskStatus OnUpdate()
        {
            // Failure covers agents that are not entities, since no tween was started for them.
            if (MyInterface.Value.AsEntityInterface == null)
                return TaskStatus.Failure;
            if (MyInterface.Value.AsEntityInterface.WeaponSystemManager.IsTweenRunning(TweenIndex.Value))
                return TaskStatus.Running;
            return TaskStatus.Success;
        }

        public override void OnEnd()
        {
            if (MyInterface.Value.AsEntityInterface != null)
            {
                MyInterface.Value.AsEntityInterface.WeaponSystemManager.StopTween(TweenIndex.Value);
            }
            base.OnEnd();
        }
    }
}
