/*
 * Releases the agent's trigger in a single update and succeeds. It fails only when no weapon
 * system manager could be resolved from MyInterface at start.
 */
using System.Threading.Tasks;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskCategory("Belvaren/Weapon Systems")]
    public class StopShooting : BaseActionTask
    {
        private EntityWeaponSystemManager _weaponSystemManager;

        public override void OnStart()
        {
            if (MyInterface.Value != null && MyInterface.Value.AsEntityInterface != null)
            {
                _weaponSystemManager = MyInterface.Value.AsEntityInterface.WeaponSystemManager;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (_weaponSystemManager == null)
                return TaskStatus.Failure;

            // Issued whether or not the trigger is currently pressed.
            _weaponSystemManager.ReleaseTrigger();
            return TaskStatus.Success;
        }
    }
}
