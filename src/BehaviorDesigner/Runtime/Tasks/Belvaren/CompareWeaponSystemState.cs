/*
 * Succeeds when the active weapon system, taken as a ComponentWeaponSystem, is in State. The
 * owner's manager is fetched in OnStart.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
	[TaskCategory("Belvaren/Conditional")]
	[TaskDescription("Returns success if the current state of the weaponsystem is State.")]
	public class CompareWeaponSystemState : Conditional
	{
		public SharedTargetInterface MyInterface;
		public ComponentWeaponSystem.WeaponSystemState State;

		public EntityWeaponSystemManager _wsm;

		public override void OnStart() {
			base.OnStart();
			this._wsm = MyInterface.Value.AsEntityInterface.WeaponSystemManager; 
		}

		public override TaskStatus OnUpdate() {
			// The active system is re-read on each tick, so a weapon switch is picked up.
			return ((_wsm.ActiveWeaponSystem as ComponentWeaponSystem).CurrentSystemState == State ? TaskStatus.Success : TaskStatus.Failure);
		}
	}
}
