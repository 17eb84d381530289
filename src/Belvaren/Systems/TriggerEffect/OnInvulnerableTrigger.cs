/*
 * Fires with this GameObject whenever the parent DestroyableStatEntity reports an invulnerability
 * change to the value in TargetState.
 */
using UnityEngine;

using StatSystem;

namespace Belvaren.Systems.TriggerEffect
{
    public class OnInvulnerableTrigger : AbstractTrigger
    {
        public bool TargetState;

        private DestroyableStatEntity _destroyableStatEntity;

        void Start()
        {
            _destroyableStatEntity = GetComponentInParent<DestroyableStatEntity>();
            // Needs a DestroyableStatEntity on this object or a parent. It is force-initialized
            // before the listener is added.
            _destroyableStatEntity.ForceInitialize();
            _destroyableStatEntity.OnIsInvulnerableChanged.AddListener(OnIsInvulnerableChanged);
        }

        void OnIsInvulnerableChanged(DestroyableStatEntity entity, bool newInvulnerabilityState)
        {
            if (newInvulnerabilityState == TargetState)
            {
                Debug.Log(newInvulnerabilityState);
                Trigger(gameObject);
            }

        }
	}
}
