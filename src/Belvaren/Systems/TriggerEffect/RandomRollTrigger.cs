/*
 * Fires its trigger with probability ChanceToTrigger, either once on first enable or on each Roll
 * call.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class RandomRollTrigger : AbstractTrigger
    {
        [Range(0f, 1f)]
        public float ChanceToTrigger = 0.5f;
        public bool RollOnFirstEnable = true;

        protected override void OnFirstEnable()
        {
            base.OnFirstEnable();
            if (RollOnFirstEnable)
                Roll();
        }

        public void Roll()
        {
            // Random.value includes both 0 and 1, so a chance of 1 always fires.
            if (Random.value <= ChanceToTrigger)
                Trigger(gameObject);
        }
    }
}
