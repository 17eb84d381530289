/*
 * Fires with this GameObject when the tracked stat on a DestroyableStatEntity changes, by default
 * only when it decreases. The entity is CachedTarget, or is looked up from the parents when
 * unassigned. It is subscribed in OnEnable and unsubscribed in OnDisable.
 */
using UnityEngine;

using StatSystem;

namespace Belvaren.Systems.TriggerEffect
{
    public class OnStatChangeTrigger : AbstractTrigger
    {
        [Header("If null, will cache entity from this object")]
        public DestroyableStatEntity CachedTarget;

        public StatType TrackedStat;

        public bool OnlyOnLower = true;

        private bool _lookedUpTarget;

        void OnEnable()
        {
            _lookedUpTarget = CachedTarget == null;
            if (_lookedUpTarget) CachedTarget = GetComponentInParent<DestroyableStatEntity>();
            if (CachedTarget != null)
            {
                CachedTarget.SubscribeOnSpecificStatChange(TrackedStat, OnStatChanged);
            }
        }

        void OnDisable()
        {
            if (CachedTarget != null)
            {
                CachedTarget.UnsubscribeOnSpecificStatChange(TrackedStat, OnStatChanged);
                // A looked-up target is cleared so the next enable looks up the parent entity again.
                if (_lookedUpTarget) CachedTarget = null;
            }
        }

        void OnStatChanged(NonConsumableStat type, float old, float newValue)
        {
            // With OnlyOnLower set, a change from 10 to 7 fires, while 7 to 10 or 7 to 7 does not.
            if (OnlyOnLower == false || old > newValue)
            {
                Trigger(gameObject);

            }
        }
	}
}
