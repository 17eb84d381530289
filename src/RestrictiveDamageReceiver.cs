/*
 * Damage receiver that keeps health from falling past a list of percentage thresholds in one
 * change. Each threshold catches the first change that would take health below it, stops health at
 * that threshold and is then used up. Thresholds are used in array order, and once all of them are
 * used every change passes through unchanged.
 */
using UnityEngine;

public class RestrictiveDamageReceiver : EntityDamageReceiver
{
    [Header("Restrictions")]
    public float[] PercentageSteps = new float[0];

    private int _stepIndex = 0;

    public override float ChangeHealth(IDamageCarrier carrier, float tryAmount)
    {
        if (PercentageSteps.Length > _stepIndex)
        {
            float currentHealth = _destroyableEntity.Health;
            float maxHealth = _destroyableEntity.HealthMax;
            float triedDestination = currentHealth + tryAmount;
            float percentageStep = PercentageSteps[_stepIndex];

            // Example: max 100, health 60, change -30 and step 0.5 give a target of 30, which is
            // 0.3 and below 0.5, so health is stopped at 50 with a change of -10.
            if ((triedDestination / maxHealth) < percentageStep)
            {
                /* 'Steal' the damage up to the step. */
                triedDestination = percentageStep * maxHealth;
                ++_stepIndex;

                // Min with 0 keeps the capped change from healing when health already sits below
                // the step; for example, at 40 health the change becomes 0 instead of +10.
                return base.ChangeHealth(carrier, Mathf.Min(0f, triedDestination - currentHealth));
            }
        }

        return base.ChangeHealth(carrier, tryAmount);
    }
}
