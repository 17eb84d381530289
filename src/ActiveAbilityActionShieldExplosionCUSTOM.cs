/*
 * Buff action whose buff value is recomputed from the parent entity's shield before each apply.
 */
using StatSystem;
using UnityEngine;

public class ActiveAbilityActionShieldExplosionCUSTOM : ActiveAbilityActionBuff
{
    public float MinValue = -25f;
    public float ShieldToHealthFactor = -1f;
    
    public override void Apply(AbstractActiveAbility ability)
    {
        var entity = GetComponentInParent<DestroyableStatEntity>();

        var targetValue = entity.Shield * ShieldToHealthFactor;
        // Keeps the lower of the two values, so the result never exceeds MinValue: shield 10 gives
        // -10, which is clamped to -25, while shield 40 gives -40.
        BuffData.Data.Value = targetValue > MinValue ? MinValue : targetValue;
        StartCoroutine("ApplyCoroutine");
    }
}
