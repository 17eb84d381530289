/*
 * Fires with the killed receiver's owner GameObject when an EntityDamageReceiver raises OnKilled.
 */
using UnityEngine;

using StatSystem;

namespace Belvaren.Systems.TriggerEffect
{
    public class OnKilledTrigger : AbstractTrigger
    {
        [Header("If null, will cache entity from this object")]
        public EntityDamageReceiver CachedTarget;
        private bool _hasSubscribed;

        void OnEnable()
        {
            // The lookup and subscription run only on the first enable. The listener is therefore
            // added at most once per component, however many times it is re-enabled.
            if (_hasSubscribed == false)
            {
                _hasSubscribed = true;

                if (CachedTarget == null) CachedTarget = GetComponentInParent<EntityDamageReceiver>();
                if (CachedTarget != null)
                {
                    CachedTarget.OnKilled.AddListener(OnKilledListener);
                }
            }

        }

        void OnKilledListener(IDamageCarrier carrier, IDamageReceiver reciever)
        {
            Trigger(reciever.Owner.gameObject);
        }
	}
}
