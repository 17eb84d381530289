/*
 * Finds the Movement2DStraight on the triggering object or its parents and calls ModifyVelocity
 * with SpeedModifyFactor. Objects without one are ignored.
 */
using UnityEngine;
using StatSystem;

namespace Belvaren.Systems.TriggerEffect
{
    /// <summary>
    /// Set the speed factor of a straight mover
    /// </summary>
    public class SpeedModificationEffect : AbstractEffect
    {
        public float SpeedModifyFactor = 1;

        public override void Trigger(GameObject gameObject)
        {            
            // The search includes parents, so a trigger raised by a child collider still reaches
            // the mover on its root.
            Movement2DStraight movement = gameObject.GetComponentInParent<Movement2DStraight>();

            if (movement != null)
            {
                movement.ModifyVelocity(SpeedModifyFactor);
            }
        }
    }
}
