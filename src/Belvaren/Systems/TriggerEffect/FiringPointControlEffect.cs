/*
 * Starts or stops shooting on a FiringPointBase. It uses the assigned Target when one was set by
 * spawn time. Otherwise it uses the component on the triggering object itself, not on its parents
 * or children. Every trigger also logs the object's name.
 */
using UnityEngine;
using System;
using Pathfinding;
using Belvaren.Systems.TriggerEffect;

namespace Belvaren.Systems.TriggerEffect
{
    public class FiringPointControlEffect : AbstractEffect
    {
        public enum EffectType
        {
            StartShooting,
            StopShooting
        }

        public EffectType Type;
        public FiringPointBase Target;

        private bool _constantTarget;

        protected override void OnSpawnEnable()
        {
            base.OnSpawnEnable();
            if(Target != null)
            {
                // Once set to true, this flag is not cleared here, so later spawns keep using
                // Target.
                _constantTarget = true;
            }
        }

        public override void Trigger(GameObject gameObject)
        {
            Debug.Log("Triggered FiringPointControlEffect " + gameObject.name, gameObject);
            FiringPointBase target = Target;
            if (!_constantTarget)
            {
                target = gameObject.GetComponent<FiringPointBase>();
            }
            
            // Unity's truth test also rejects destroyed targets.
            if (target)
            {
                if (Type == EffectType.StartShooting)
                {
                    target.StartShooting();
                }
                else
                {
                    target.StopShooting();
                }
            }
        }
    }
}
