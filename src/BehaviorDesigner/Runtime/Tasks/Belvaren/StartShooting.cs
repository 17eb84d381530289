/*
 * Presses the agent's trigger and reports right away whether the weapon system manager now says it
 * is shooting. It never waits and never releases, so the trigger stays pressed after the task
 * ends.
 */
using System.Threading.Tasks;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskCategory("Belvaren/Weapon Systems")]
    public class StartShooting : BaseActionTask
    {
        private EntityWeaponSystemManager _weaponSystemManager;

        public override void OnStart()
        {
            if(MyInterface.Value != null && MyInterface.Value.AsEntityInterface != null)
            {
                _weaponSystemManager = MyInterface.Value.AsEntityInterface.WeaponSystemManager;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (_weaponSystemManager == null)
                return TaskStatus.Failure;

            _weaponSystemManager.PressTrigger();
            // Succeeds only if the press took effect within this same update.
            return _weaponSystemManager.IsShooting ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
