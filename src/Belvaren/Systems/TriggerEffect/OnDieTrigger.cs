/*
 * Fires this trigger's effects with the dying entity's GameObject when a DestroyableStatEntity
 * raises OnDied. The entity is CachedTarget if one is assigned; otherwise it is looked up from the
 * parents on each enable. The listener is added in OnEnable and removed in OnDisable, so it is
 * subscribed only while the component is enabled.
 */
using Belvaren.Systems.TriggerEffect;
using StatSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class OnDieTrigger : AbstractTrigger
    {
        [Header("If null, will cache entity from this object")]
        public DestroyableStatEntity CachedTarget;

        bool _lookedUpTarget;



        /// <summary>
        /// Editor context-menu helper. It replaces Effects with every AbstractEffect component on
        /// this same GameObject, dropping any entries slotted before.
        /// </summary>
        [ContextMenu("Slot all effects")]
        void SlotAllEffects()
        {
            List<AbstractEffect> effects = new List<AbstractEffect>();
            gameObject.GetComponents(effects);
            Effects = effects;
	    }
	    void OnEnable()
        {
            // Records whether the target came from the lookup rather than from the inspector.
            _lookedUpTarget = CachedTarget == null;
            if (_lookedUpTarget) CachedTarget = GetComponentInParent<DestroyableStatEntity>();
            if (CachedTarget != null)
            {
                CachedTarget.OnDied.AddListener(OnDiedListener);
            }
        }

        void OnDisable()
        {
            if (CachedTarget != null)
            {
                CachedTarget.OnDied.RemoveListener(OnDiedListener);
                // Cleared when looked up from the parent, so the next enable looks up the parent
                // entity again instead of keeping a stale reference.
                if (_lookedUpTarget) CachedTarget = null;
            }
        }

        void OnDiedListener(DestroyableStatEntity dse)
        {
            Trigger(dse.gameObject);
        }
	}
}
