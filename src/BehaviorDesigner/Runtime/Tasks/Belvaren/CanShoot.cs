/*
 * Behavior tree condition that succeeds only when the target's weapon system manager, cached in
 * OnStart, reports that it can shoot.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren {
	public class CanShoot : Conditional {
		public SharedTargetInterface TargetInterface;

		private EntityWeaponSystemManager _weaponSystemManager;

		public override void OnStart() {
			if (TargetInterface.Value != null && TargetInterface.Value.AsEntityInterface != null) {
				this._weaponSystemManager = TargetInterface.Value.AsEntityInterface.WeaponSystemManager;
			}
		}

		public override TaskStatus OnUpdate() {
			// Fails when OnStart found no entity interface or no manager.
			if (this._weaponSystemManager == null || !this._weaponSystemManager.CanShoot) {
				return TaskStatus.Failure;
			}

			return TaskStatus.Success;
		}
	}
}
