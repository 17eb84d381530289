/*
 * Ability that adds each configured buff to the owner, each after its own delay, by starting one
 * coroutine per entry.
 */
using System.Collections;
using System.Collections.Generic;
using StatSystem;
using UnityEngine;

public class BuffActiveAbility : AbstractActiveAbility
{
    [System.Serializable]
    public class TimedBuff
    {
        public BuffData BuffData;
        public float TimeDelay = 0f;
    }
    
    [Header("Buff Active Ability Properties")]
    public List<TimedBuff> TimedBuffDataList = new List<TimedBuff>();

    private List<Coroutine> _cachedCoroutines = new List<Coroutine>();
    
    public override void Apply()
    {
        // Clearing drops the handles of earlier applies without stopping them, so OnDisable then
        // stops only the pending buffs from the latest apply.
        _cachedCoroutines.Clear();
        for (int i = 0; i < TimedBuffDataList.Count; i++)
        {
            _cachedCoroutines.Add(StartCoroutine(ApplyCoroutine(TimedBuffDataList[i])));
        }
    }

    IEnumerator ApplyCoroutine(TimedBuff timedBuff)
    {
        // With no positive delay, the buff is added before StartCoroutine returns.
        if (timedBuff.TimeDelay>0f)
            yield return new WaitForSeconds(timedBuff.TimeDelay);
        
        _ownerInterface.DestroyableStatEntity.AddBuff(timedBuff.BuffData.Data,StatEntity.AddBuffCause.ActiveAbility);
    }

    protected virtual void OnDisable()
    {
        for (int i = 0; i < _cachedCoroutines.Count; i++)
        {
            if (_cachedCoroutines[i]!=null)
                StopCoroutine(_cachedCoroutines[i]);
        }
    }
}
