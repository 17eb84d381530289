/*
 * Behavior-tree action that adds a weapon component, looked up by WeaponComponentID through
 * WeaponComponentManager.Instance, to the agent's active weapon system. OnStart resolves the
 * weapon system manager from MyInterface. OnUpdate fails if none was found, and otherwise adds the
 * component and succeeds.
 */
using System.Threading.Tasks;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskCategory("Belvaren/Add Weapon Component")]
    public class AddComponent : BaseActionTask
    {
        /// <summary>
        /// Key passed to GetComponentByID. It is empty by default, so it must be set for each task
        /// instance.
        /// </summary>
        public string WeaponComponentID = string.Empty;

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
            // Stays null when MyInterface or its entity interface was missing at start.
            if (_weaponSystemManager == null)
                return TaskStatus.Failure;

            (_weaponSystemManager.ActiveWeaponSystem as ComponentWeaponSystem).AddWeaponComponent(WeaponComponentManager.Instance.GetComponentByID(WeaponComponentID));

            return TaskStatus.Success;
        }
    }
}
