/*
 * Sets the manager's active weapon system index from WeaponSystemIndex in one update and succeeds.
 * It fails only when no manager was found at start.
 */
using System.Threading.Tasks;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskCategory("Belvaren/Weapon Systems")]
    public class SwitchWeapon : BaseActionTask
    {
        private EntityWeaponSystemManager _weaponSystemManager;
        /// <summary>
        /// Shared, so the index can come from a tree variable. It is read at update time, not at
        /// start.
        /// </summary>
        public SharedInt WeaponSystemIndex;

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

            _weaponSystemManager.ActiveWeaponSystemIndex = WeaponSystemIndex.Value;
            return TaskStatus.Success;
        }
    }
}
