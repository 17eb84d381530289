/*
 * Fires the trigger effect with the weapon's object every time the weapon raises OnShotFiredEvent.
 * It subscribes on spawn and unsubscribes on despawn. The weapon is EditTimeTarget when one is
 * assigned, otherwise the first WeaponSystem found on this object or its children.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
	public class OnBurstDoneTrigger : AbstractTrigger
	{
		public WeaponSystem EditTimeTarget;

		private WeaponSystem _target;

        protected override void OnSpawnEnable()
        {
			if(EditTimeTarget != null)
			{
				_target = EditTimeTarget;
			}

			// _target is kept across spawns, so the child search runs only while it is still null.
			if(_target == null)
			{
				_target = GetComponentInChildren<WeaponSystem>();
			}

			if(_target != null)
			{
				_target.OnShotFiredEvent.AddListener(BurstDoneListener);
			}
        }

        private void BurstDoneListener()
        {
			Trigger(_target.gameObject);
        }

        protected override void OnDespawnDisable()
        {
			if(_target != null)
			{
				_target.OnShotFiredEvent.RemoveListener(BurstDoneListener);
			}
        }
    }
}
