/*
 * Passive ability that adds its listed buffs to the owner on each apply. With IsUnapplyable it
 * acts as a toggle: IsActivated blocks a second apply until UnApply removes the buffs. Without it,
 * buffs are added on every apply and this class does not remove them.
 */
using UnityEngine;
using System.Collections.Generic;
using StatSystem;


public class BuffPassiveAbility : AbstractPassiveAbility
{
    [Header("Buff Passive Ability")]
    public bool IsUnapplyable;

    [Header("Runtime")]
    public bool IsActivated;

    public List<BuffData> BuffDataList = new List<BuffData>();

    #region Public

    public override bool CanApply()
    {
        if (IsUnapplyable)
        {
            return !IsActivated && base.CanApply();
        }
        else
        {
            return base.CanApply();
        }
    }
    
    public override void Apply()
    {
        base.Apply();

        if (IsUnapplyable)
        {
            IsActivated = true;
        }

        for (int i = 0; i < BuffDataList.Count; i++)
        {
            _destroyableStatEntity.AddBuff(BuffDataList[i].Data, StatEntity.AddBuffCause.PassiveAbility);
        }
    }
    
    /// <summary>
    /// Without IsUnapplyable, a deactivate from a condition leaves the buffs already added in
    /// place.
    /// </summary>
    public override void UnApply()
    {
        base.UnApply();

        if (IsUnapplyable)
        {
            IsActivated = false;

            for (int i = 0; i < BuffDataList.Count; i++)
            {
                _destroyableStatEntity.RemoveBuff(BuffDataList[i].Data);
            }
        }
    }

    #endregion
}
