/*
 * Boss action that fires through the homing-missile manager found under the agent, then stays
 * Running until the manager's callback reports the shot done. OnAwake looks the manager up once,
 * OnStart fires, the callback sets _done, and OnUpdate consumes the flag.
 */
using System;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskCategory("Belvaren/Boss")]
    public class FireHomingMissle : Action
    {
        public SharedTargetInterface MyInterface;
        
        private BossHomingMissleManager _homingMissleManager = null;

        private bool _done = false;

        public override void OnAwake()
        {
            base.OnAwake();
            _homingMissleManager = MyInterface.Value.GetComponentInChildren<BossHomingMissleManager>();
        }

        void OnShotDone()
        {
            _done = true;
        }

        public override void OnStart()
        {
            _homingMissleManager.ShootWithCallback(OnShotDone);
        }

        public override TaskStatus OnUpdate()
        {
            if (!_done)
                return TaskStatus.Running;

            // Cleared so that the next run of this task waits for its own callback.
            _done = false;
            return TaskStatus.Success;
        }
    }
}
