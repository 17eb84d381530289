/*
 * Sets one flag on a DestroyableStatEntity to SetTo when triggered: the invulnerability override,
 * the hidden state or the ambushed state. The entity is EditTimeTarget when that is set, which
 * SpawnEffect assigns to freshly spawned entities. Otherwise it is the first DestroyableStatEntity
 * on the triggering object or its parents.
 */
using UnityEngine;
using StatSystem;

namespace Belvaren.Systems.TriggerEffect
{
    public class SetEntityStateEffect : AbstractEffect
    {
        public enum StateType { Invulnerable, Hidden, Ambushed };

        public StateType Type;

        public bool SetTo;
        public DestroyableStatEntity EditTimeTarget;

        /// <summary>
        /// Passes null as the triggering object, so the entity has to come from EditTimeTarget.
        /// </summary>
        public void Trigger()
        {
            Trigger(null);
        }

        public override void Trigger(GameObject gameObject)
        {
            DestroyableStatEntity dse = null;

            if(EditTimeTarget != null)
            {
                dse = EditTimeTarget;
            }
            else
            {
                dse = gameObject.GetComponentInParent<DestroyableStatEntity>();
            }            

            // No entity found means no change.
            if (dse == null) { return; }

            switch (Type)
            {
                case StateType.Invulnerable:
                    {
                        dse.IsInvulnerableOverride = SetTo;
                        break;
                    }
                case StateType.Hidden:
                    {
                        // The Hidden case writes both the hidden override and the ambushed flag,
                        // each only when the entity implements the matching interface. An entity
                        // that implements neither interface is left unchanged.
                        if (dse is IHiddenableEntity)
                        {
                            (dse as IHiddenableEntity).IsHiddenOverride = SetTo;
                        }

                        if (dse is IAmbushableEntity)
                        {
                            (dse as IAmbushableEntity).IsAmbushed = SetTo;
                        }
                        break;
                    }
                case StateType.Ambushed:
                    {
                        if (dse is IAmbushableEntity)
                        {
                            (dse as IAmbushableEntity).IsAmbushed = SetTo;
                        }
                        break;
                    }
            }
        }
    }
}
