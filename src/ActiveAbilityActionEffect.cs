/*
 * Action that fires a trigger effect, activating the trigger's object first if it is inactive;
 * Disable deactivates that object.
 */
using Belvaren.Systems.TriggerEffect;
using UnityEngine;

public class ActiveAbilityActionEffect : ActiveAbilityAction
{
    public AbstractTrigger Trigger;
    
    public override void Apply(AbstractActiveAbility ability)
    {
        if (!Trigger.gameObject.activeSelf)
            Trigger.gameObject.SetActive(true);
        
        Trigger.Trigger();
    }

    public override void Disable(AbstractActiveAbility ability)
    {
        Trigger.gameObject.SetActive(false);
    }
}
