/*
 * Activates, deactivates or toggles a GameObject when triggered. The target is the triggering
 * object when TriggeringIsTarget is set. Otherwise it is Target, or this effect's own GameObject
 * when Target is empty.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class SetActiveStatusEffect : AbstractEffect
    {
        public enum ActiveEffectType { Activate, Deactivate, Toggle };

        public ActiveEffectType Type;

        public bool TriggeringIsTarget;
        public GameObject Target;
        public override void Trigger(GameObject gameObject)
        {
            if (TriggeringIsTarget)
            {
                ApplyEffect(gameObject);
            }
            else
            {
                if(Target != null)
                {
                    ApplyEffect(Target);
                }
                else
                {
                    // With no Target assigned, the effect acts on its own object, so Deactivate
                    // here switches off the object that carries this component.
                    ApplyEffect(this.gameObject);
                }
            }            
        }

        private void ApplyEffect(GameObject target)
        {
            switch (Type)
            {
                case ActiveEffectType.Activate:
                    {
                        target.SetActive(true);
                        break;
                    }
                case ActiveEffectType.Deactivate:
                    {
                        target.SetActive(false);
                        break;
                    }
                case ActiveEffectType.Toggle:
                    {
                        // Toggle reads activeSelf, the object's own flag, not whether it is active
                        // in the hierarchy. A child whose own flag is true is switched off even
                        // when its parent is inactive.
                        target.SetActive(!target.activeSelf);
                        break;
                    }
            }
        }


    }
}
