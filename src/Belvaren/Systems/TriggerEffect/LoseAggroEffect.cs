/*
 * Makes the TargetInterface in the triggering object's parents drop all aggro, through the static
 * AggroManager. Nothing happens when no TargetInterface is found.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class LoseAggroEffect : AbstractEffect
    {
        public override void Trigger(GameObject gameObject)
        {
            TargetInterface target = gameObject.GetComponentInParent<TargetInterface>();
            if(target != null)
            {
                AggroManager.DisengageAllAggro(target);
            }
        }
    }
}
