/*
 * Action that adds a configured buff to the owner after an optional delay. The coroutine handle is
 * kept so that Disable can cancel a buff that is still pending, and it is cleared once the buff
 * has been added.
 */
using System.Collections;
using StatSystem;
using UnityEngine;

public class ActiveAbilityActionBuff : ActiveAbilityAction
{
    public BuffData BuffData;
    public float TimeDelay = 0f;
    
    public override void Apply(AbstractActiveAbility ability)
    {
        _coroutine = StartCoroutine(ApplyCoroutine());
    }

    Coroutine _coroutine;

    IEnumerator ApplyCoroutine()
    {
        // With no positive delay, the buff is added inside the StartCoroutine call itself.
        if (TimeDelay>0f)
            yield return new WaitForSeconds(TimeDelay);
        
        Ability.OwnerInterface.DestroyableStatEntity.AddBuff(BuffData.Data,StatEntity.AddBuffCause.ActiveAbility);
        _coroutine = null;
    }

    public override void Disable(AbstractActiveAbility ability)
    {
        if (_coroutine!=null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }
        
    }
}
