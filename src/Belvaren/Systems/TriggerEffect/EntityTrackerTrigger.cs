/*
 * Watches the DestroyableStatEntity objects in Targets and fires the trigger when they die, either
 * once per death or once after the last one is gone. OnSpawnEnable removes targets that are
 * already dead and subscribes to OnDied on the living ones. OnTrackedDied unsubscribes and removes
 * each target as it dies. OnDespawnDisable removes the subscriptions that are still held.
 */
using System.Collections.Generic;
using UnityEngine;
using StatSystem;

namespace Belvaren.Systems.TriggerEffect
{
    public class EntityTrackerTrigger : AbstractTrigger
    {
        public enum Type { OnEveryDie, OnAllDied }
        public Type TriggerType;

        public List<DestroyableStatEntity> Targets = new List<DestroyableStatEntity>();

        protected override void OnSpawnEnable()
        {
            base.OnSpawnEnable();

            bool foundAlive = false;

            // A dead target is removed in place, and i steps back so the element that shifts into
            // slot i is still checked.
            for (int i = 0; i < Targets.Count; i++)
            {
                if(Targets[i].IsAlive)
                {
                    foundAlive = true;
                    Targets[i].OnDied.AddListener(OnTrackedDied);
                }
                else
                {
                    Targets.RemoveAt(i);
                    i--;
                }
            }

            // If no target is alive, no OnDied event will ever arrive, so OnAllDied fires at once.
            if (!foundAlive && TriggerType == Type.OnAllDied)
            {
                Trigger();
            }
        }

        void OnTrackedDied(DestroyableStatEntity dse)
        {
            dse.OnDied.RemoveListener(OnTrackedDied);
            Targets.Remove(dse);

            // OnEveryDie fires for each death, and OnAllDied fires only when this death empties
            // the list. Both pass the dying entity's GameObject.
            if (TriggerType == Type.OnEveryDie)
            {
                Trigger(dse.gameObject);
            }            
            else if (Targets.Count == 0)
            {
                Trigger(dse.gameObject);
            }
        }

        protected override void OnDespawnDisable()
        {
            base.OnDespawnDisable();

            for (int i = 0; i < Targets.Count; i++)
            {
                Targets[i].OnDied.RemoveListener(OnTrackedDied);
            }
        }
    }
}
