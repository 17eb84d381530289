/*
 * Feeds a stat of the owning entity into the float trigger as a ratio. Consumable stats send
 * current over final value; other stats send final over max. Cache must set MyEntity before
 * OnSetup subscribes to the stat and sends its present value once. OnReset unsubscribes.
 */
using StatSystem;
using UnityEngine;

public class DestroyableEntityStatFloatValueTrigger : AbstractFloatValueTrigger, IInterfaceInitializable
{
    [Header("DestroyableEntityStatFloatValueTrigger")]
    public StatType StatType;


    [Header("Run-time")]
    public DestroyableStatEntity MyEntity;

    public void Cache(TargetInterface ownerInterface)
    {
        MyEntity = ownerInterface.AsEntityInterface.DestroyableStatEntity;
    }

    void OnStatChangeListener (NonConsumableStat stat, float oldValue, float newValue)
    {

        if (stat is ConsumableStat)
        {
            var consumableStat = stat as ConsumableStat;
            // Example: 30 current of 120 final sends 0.25. Under float division, a zero
            // denominator gives infinity or NaN.
            Trigger(consumableStat.CurrentValue / consumableStat.FinalValue);
        }
        else
        {
            Trigger(stat.FinalValue / stat.MaxValue);
        }
    }

    #region IInterfaceInitializable
    public void OnSetup()
    {
        MyEntity.SubscribeOnSpecificStatChange(StatType, OnStatChangeListener);
        // The listener ignores the -1 arguments and reads the stat itself, so the present ratio is
        // sent right away.
        OnStatChangeListener(MyEntity.GetStatOfType(StatType), -1, -1);
    }

    public void OnStart()
    {

    }

    public void OnStop()
    {

    }

    public void OnReset()
    {
        MyEntity.UnsubscribeOnSpecificStatChange(StatType, OnStatChangeListener);
    }
    #endregion

    public override void Trigger(float value)
    {
        base.Trigger(value);
    }
}
