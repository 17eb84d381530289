/*
 * Variant of Shoot that fires at OverrideTarget instead of the tree's Target variable, and turns
 * the agent toward that target while it runs. It fails when the target is empty, and on end it
 * resets the facing to zero.
 */
using System.Threading.Tasks;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskCategory("Belvaren/Weapon Systems")]
    public class ShootAt : Shoot
    {
        public SharedTargetInterface OverrideTarget;

        private EnemyInterface _myInterface;

        /// <summary>
        /// Does not call the base, so the Target variable lookup is skipped and OverrideTarget
        /// takes its place.
        /// </summary>
        public override void OnAwake()
        {
            _target = OverrideTarget;
            // Null if the agent's interface is not an EnemyInterface.
            _myInterface = MyInterface.Value as EnemyInterface;
        }

        public override TaskStatus OnUpdate()
        {
            if(_target == null || _target.Value == null)
                return TaskStatus.Failure;

            TaskStatus val = base.OnUpdate();
            // Facing is updated only while running, not on the update that succeeds or fails.
            if(val == TaskStatus.Running)
            {
                _myInterface.SetFacing(_target.Value.Position - MyInterface.Value.Position);
            }

            return val;
        }

        public override void OnEnd()
        {
            base.OnEnd();

            if (_weaponSystemManager != null)
            {
                _myInterface.SetFacing(Vector2.zero);
            }
        }
    }
}
