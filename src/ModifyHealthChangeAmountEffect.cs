/*
 * Writes a value into a DestroyableStatEntity's NewHealthChange. The entity is either the
 * triggering object or the entity of the assigned passive ability.
 */
using UnityEngine;
using StatSystem;

public class ModifyHealthChangeAmountEffect : Belvaren.Systems.TriggerEffect.AbstractEffect
{
    public AbstractPassiveAbility PassiveAbility;

    [Header("Value Properties")]
    public bool IsRemainingValue = false;
    public float CustomAmount = 0f;
    public bool IsPercentageOfFinalValue = false;

    public override void Trigger(GameObject gameObject)
    {
        // Looks only at the triggering object itself, not its parents.
        DestroyableStatEntity dse = gameObject.GetComponent<DestroyableStatEntity>();

        if (dse != null)
        {
            Apply(dse);
        }
    }

    public void CustomTrigger()
    {
        Apply(PassiveAbility.DestroyableStatEntity);
    }

    public void Apply(DestroyableStatEntity entity)
    {
        if (!IsRemainingValue)
        {
            // Example: CustomAmount 0.5 with IsPercentageOfFinalValue and a final health of 200
            // stores 100. Without the percentage flag it stores 0.5.
            entity.NewHealthChange = CustomAmount * (IsPercentageOfFinalValue ? entity.HealthStat.FinalValue : 1);
        }
        else
        {           
            float curHealth = entity.Health;
            // The stored value is the computed amount minus current health. Health 80 with a
            // computed amount of 100 stores 20.
            entity.NewHealthChange = (-curHealth) + (CustomAmount * (IsPercentageOfFinalValue ? entity.HealthStat.FinalValue : 1));
        }
    }
}
