/*
 * Base for reactions that triggers run. Each subclass implements Trigger, which receives the
 * object that caused the trigger. TriggerWithSelf lets an event with no parameter pass this object
 * instead.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Belvaren.Systems.TriggerEffect
{
    public abstract class AbstractEffect : PoolSpawnedMonoBehaviour
    {
        public abstract void Trigger(GameObject gameObject);

        /// <summary>
        /// Editor menu action. It appends this effect to the Effects list of the first
        /// AbstractTrigger found on the same object, and does not check whether the effect is
        /// already listed.
        /// </summary>
        [ContextMenu("Slot in first trigger")]
        private void SlotInTrigger()
        {
            AbstractTrigger trigger = this.gameObject.GetComponent<AbstractTrigger>();
            if(trigger != null)
            {
                trigger.Effects.Add(this);
            }
        }

        /// <summary>
        /// Default for triggering self by event.
        /// </summary>
        public void TriggerWithSelf()
        {
            Trigger(gameObject);
        }
    }
}
