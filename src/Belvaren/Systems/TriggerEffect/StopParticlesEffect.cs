/*
 * Stops the ParticleSystem on the triggering object, on Target, or on this effect's own object.
 * The choice follows the same order as SetActiveStatusEffect.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class StopParticlesEffect : AbstractEffect
    {
        public bool TriggeringIsTarget;
        public GameObject Target;
        public override void Trigger(GameObject other)
        {
            if (TriggeringIsTarget)
            {
                //noop
            }
            else
            {
                if (Target != null)
                {
                    // The parameter is named other, so gameObject on the next branch means this
                    // component's own object.
                    other = Target;
                }
                else
                {
                    other = gameObject;
                }
            }

            // Only the target object itself is checked, not its children.
            ParticleSystem ps = other.GetComponent<ParticleSystem>();
            // check if the hit object has a particle system
            if (ps != null)
            {
                ps.Stop();
            }
        }
    }
}
