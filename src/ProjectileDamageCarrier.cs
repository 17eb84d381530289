using UnityEngine;

/// <summary>
/// Projectile damage carrier var.
/// </summary>
public class ProjectileDamageCarrier : DamageCarrier
{
    Belvaren.Systems.TriggerEffect.EntityDamageEffect[] _damageEffects;
    FiringPointBase[] _firingPoints;

    /// <summary>
    /// Looked up on each enable, which covers pooled bullets that are reused with a changed
    /// hierarchy.
    /// </summary>
    void OnEnable()
    {
        _damageEffects = GetComponentsInChildren<Belvaren.Systems.TriggerEffect.EntityDamageEffect>();
        _firingPoints = GetComponentsInChildren<FiringPointBase>();
    }

    public override void Setup(TargetInterface owner, IDamageCarrier parent)
    {
        base.Setup(owner, parent);

        if (_firingPoints != null)
        {
            for (int i = 0; i < _firingPoints.Length; ++i)
            {
                //note, spotlight SHOULD NEVER BE THE OWNER HERE but it auto sets to itself!
                //so we can manually set it to the new owner manually!
                _firingPoints[i].ParentInterface = owner;
            }
        }
    }

    public override void SetDamageModifier(float damageModifier)
    {
        if (_damageEffects != null)
        {
            for (int i = 0; i < _damageEffects.Length; ++i)
            {
                _damageEffects[i].HealthChangeModifier = damageModifier;
            }
        }
        else
        {
            Debug.LogWarning("No EntityDamageEffects found on object " + gameObject.name, gameObject);
        }
    }
}
