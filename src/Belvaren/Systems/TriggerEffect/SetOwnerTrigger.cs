/*
 * A damage carrier whose Setup call fires the trigger with the given owner's GameObject. A null
 * owner fires nothing.
 */
using UnityEngine;


namespace Belvaren.Systems.TriggerEffect
{
    public class SetOwnerTrigger : AbstractTrigger, IDamageCarrier
    {
        private TargetInterface _owner;

        public TargetInterface Owner { get { return _owner; } }

        public Vector2 Position
        {
            get
            {
                // The transform position converts to 2D by dropping z.
                return transform.position;
            }
        }

        public void SetDamageModifier(float damageModifier)
        {

        }

        public void Setup(TargetInterface owner, IDamageCarrier parent)
        {
            if (owner != null)
            {
                Trigger(owner.gameObject);
            }
        }
    }
}
