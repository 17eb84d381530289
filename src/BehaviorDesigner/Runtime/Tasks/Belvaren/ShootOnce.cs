/*
 * Fires the active weapon system's single shot when the task starts, then waits for that system to
 * stop shooting. OnUpdate fails if the manager is missing or cannot shoot. It succeeds once the
 * active system is no longer shooting, and runs until then.
 */
using System.Threading.Tasks;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskCategory("Belvaren/Weapon Systems")]
    public class ShootOnce : BaseActionTask
    {
        private EntityWeaponSystemManager _weaponSystemManager;

        public override void OnStart()
        {
            base.OnStart();

            if(MyInterface.Value != null && MyInterface.Value.AsEntityInterface != null)
            {
                _weaponSystemManager = MyInterface.Value.AsEntityInterface.WeaponSystemManager;
            }

            if(_weaponSystemManager != null)
            {
                // Fired in OnStart so each run of the task fires exactly one shot, instead of one
                // per update.
                _weaponSystemManager.ActiveWeaponSystem.ShootOnce();
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (_weaponSystemManager == null || !_weaponSystemManager.CanShoot)
                return TaskStatus.Failure;

            // Reads the active weapon system's own flag, not the manager's IsShooting that Shoot
            // uses.
            if (!_weaponSystemManager.ActiveWeaponSystem.IsShooting)
                return TaskStatus.Success;

            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
