/*
 * Changes the health of a DestroyableStatEntity by a fixed amount or by a fraction of its maximum.
 * The value is scaled by two modifiers and, optionally, by frame time. Trigger resolves the
 * target, filters it by layer, computes the value and hands it to the target's IDamageReceiver.
 * This component is passed as the carrier, so the receiver can read Position and Owner. Owner and
 * the damage modifier reset on every spawn, and two helper methods toggle a healing-zone flag on
 * entities.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using Belvaren.Systems.TriggerEffect;

namespace Belvaren.Systems.TriggerEffect
{
    public class EntityDamageEffect : AbstractEffect, IDamageCarrier
    {
        /// <summary>
        /// Reads the transform that is cached on spawn.
        /// </summary>
        public Vector2 Position
        {
            get { return _transform.position; }
        }

        public EntityDamageEffectApplyType ApplyType;

        public bool UsePercentage;

        [Header("If null, will cache entity from trigger object")]
        public StatSystem.DestroyableStatEntity EditTimeTarget;
        private StatSystem.DestroyableStatEntity CachedTarget;

        private Transform _transform;

        public TargetInterface Owner
        {
            get {
                return _owner;
            }
        }

        /// <summary>
        /// Also writing EditTimeOwner keeps this owner after the next spawn, because spawning
        /// copies EditTimeOwner into _owner.
        /// </summary>
        public void CustomSetOwner(TargetInterface newOwner)
        {
            EditTimeOwner = newOwner;
            _owner = newOwner;
        }

        public TargetInterface EditTimeOwner;
        private TargetInterface _owner;

        public UnityEvent OnDamageDone = new UnityEvent();

        /// <summary>
        /// Used only when UsePercentage is off.
        /// </summary>
        public float HealthChange = -1;

        public float Percentage = 0.5f;
        /// <summary>
        /// Multiplied into every value; it is not reset on spawn.
        /// </summary>
        [HideInInspector]
        public float HealthChangeModifier = 1;

        /// <summary>
        /// Includes all layers by default.
        /// </summary>
        public LayerMask LayerMask = ~0;

        private float _damageModifier = 1f;

        protected override void OnSpawnEnable()
        {
            base.OnSpawnEnable();

            // The modifier and owner revert on every spawn, so SetDamageModifier and Setup must be
            // called after spawning.
            _damageModifier = 1f;
            _transform = transform;
            _owner = EditTimeOwner;
        }

        public override void Trigger(GameObject other)
        {
            StatSystem.DestroyableStatEntity target = null;

            // CachedTarget is recomputed on each call: EditTimeTarget if set, else a search
            // through the triggering object's parents.
            if(EditTimeTarget == null)
            {
                CachedTarget = other.GetComponentInParent<StatSystem.DestroyableStatEntity>();
            }
            else
            {
                CachedTarget = EditTimeTarget;
            }

            if (CachedTarget != null)
            {
                target = CachedTarget;
            }
            else
            {
                // Falls back to a search through the children when the parent search finds
                // nothing.
                target = other.GetComponentInChildren<StatSystem.DestroyableStatEntity>();
            }

            float value = 0;
            if (target != null)
            {
                if(!LayerMask.Contains(target.gameObject.layer))
                {
                    return;
                }

                if (UsePercentage)
                {
                    // Example: HealthMax 200 and Percentage 0.5 give 100. The sign comes from
                    // Percentage, not from HealthChange.
                    value = target.HealthMax * Percentage;
                }
                else
                {
                    value = HealthChange;
                }

                value *= HealthChangeModifier * _damageModifier;

                if (ApplyType == EntityDamageEffectApplyType.PerSecond)
                {
                    // Turns a per-second amount into this frame's share, so calls made every frame
                    // add up to the per-second rate. Example: -1 with modifiers 1 and 2 at
                    // deltaTime 0.02 gives -0.04.
                    value *= Time.deltaTime;
                }

                var damageReceiver = target.GetComponent<IDamageReceiver>();
                if (damageReceiver != null)
                {
                    damageReceiver.ChangeHealth(this, value);
                }
                else
                {
                    Debug.LogError("Cached target has no damage reciever!", target);
                }

                // Invoked whenever a target passed the layer check, whether or not a receiver was
                // found.
                OnDamageDone.Invoke();
            }
        }

        /// <summary>
        /// Only the owner is stored; parent is not used.
        /// </summary>
        public void Setup(TargetInterface owner, IDamageCarrier parent)
        {
            _owner = owner;
        }


        public void SetDamageModifier(float damageModifier)
        {
            _damageModifier = damageModifier;
        }

        /// <summary>
        /// Sets the healing-zone flag on the damage receiver of the EntityInterface above the given
        /// object. The Out variant clears the flag.
        /// </summary>
        public void MarkInHealingZone(GameObject go)
        {
            var entity = go.GetComponentInParent<EntityInterface>();
            if(entity != null)
            {
                entity.DamageReciever.MarkInHealingZone(true);
            }
        }

        public void MarkOutOfHealingZone(GameObject go)
        {
            var entity = go.GetComponentInParent<EntityInterface>();
            if (entity != null)
            {
                entity.DamageReciever.MarkInHealingZone(false);
            }
        }
    }
}
