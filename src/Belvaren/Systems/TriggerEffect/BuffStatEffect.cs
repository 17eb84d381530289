/*
 * Adds a configured buff to the StatEntity of the triggering object. The entity is searched upward
 * through the object's parents or downward through its children. With the tag mask on, entities
 * whose tag is in ForbiddenTags are skipped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Belvaren.Systems.TriggerEffect
{
    public class BuffStatEffect : AbstractEffect
    {
        [Header("Buff Stat Effect")]
        public StatSystem.BuffData BuffToApply;

        [Header("Tags")]
        public bool UseTagMask;
        public bool SearchEntityInParent = true;
        public List<string> ForbiddenTags = new List<string>();

        /// <summary>
        /// The cause passed with every buff. It is virtual, so a subclass can report a different
        /// cause.
        /// </summary>
        public virtual StatSystem.StatEntity.AddBuffCause BuffCause
        {
            get
            {
                return StatSystem.StatEntity.AddBuffCause.BuffEffect;
            }
        }

        public override void Trigger(GameObject gameObject)
        {
            StatSystem.StatEntity entity = null;
            if(SearchEntityInParent)
            {
                entity = gameObject.GetComponentInParent<StatSystem.StatEntity>();
            }
            else
            {
                entity = gameObject.GetComponentInChildren<StatSystem.StatEntity>();
            }
            
            if (entity != null)
            {
                if(UseTagMask)
                {
                    // The count check skips the search when the list is empty; it does not change
                    // the result.
                    if(ForbiddenTags.Count > 0 && ForbiddenTags.Contains(entity.tag))
                    {
                        return;
                    }
                }

                entity.AddBuff(BuffToApply.Data, BuffCause);
            }
        }
    }
}
