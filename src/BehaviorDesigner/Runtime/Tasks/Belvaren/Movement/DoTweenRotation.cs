/*
 * Action that restarts the movement tween chosen by TweenIndex on start and stays Running while
 * that tween plays. It stops the tween in OnEnd before the base class restores the speed scale.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.Belvaren;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    public class DoTweenRotation : BaseMovementTask
    {
        public SharedInt TweenIndex = 0;

        public override void OnStart()
        {
            base.OnStart();
            _movementBase.RestartTween(TweenIndex.Value);
        }

        public override TaskStatus OnUpdate()
        {
            if (_movementBase.IsTweenRunning(TweenIndex.Value))
                return TaskStatus.Running;
            return TaskStatus.Success;
        }

        public override void OnEnd()
        {
            _movementBase.StopTween(TweenIndex.Value);
            base.OnEnd();
        }
    }
}
