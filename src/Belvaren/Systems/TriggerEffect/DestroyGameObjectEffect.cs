/*
 * Destroys the triggering object or the assigned Target with Unity's Destroy, instead of returning
 * it to the pool. If neither is chosen, nothing happens.
 */
using UnityEngine;
using Belvaren.Systems.TriggerEffect;

namespace Belvaren.Systems.TriggerEffect
{
    public class DestroyGameObjectEffect : AbstractEffect
    {
        public bool TriggeringIsTarget;
        public GameObject Target;

        public override void Trigger(GameObject gameObject)
        {
            if (TriggeringIsTarget)
            {
                // The parameter hides the component's own gameObject, so this destroys the
                // triggering object.
                Destroy(gameObject);
            }
            else if (Target != null)
            {
                Destroy(Target);
            }
        }
    }
}
