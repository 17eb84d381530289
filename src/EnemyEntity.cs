using StatSystem;
using UnityEngine;

/// <summary>
/// Truly just mirrors Entity.cs, but it should be used instead incase anything changed in the future and
/// differentiating enemies from others is needed.
/// </summary>
public class EnemyEntity : DestroyableStatEntity, IAmbushableEntity, IHiddenableEntity
{
    protected bool _isAmbushed;
    public SafeEvent<bool> OnIsAmbushedChanged = new SafeEvent<bool>();

    public bool IsAmbushed
    {
        get
        {
            return _isAmbushed;
        }
        set
        {
            if (value != _isAmbushed)
            {
                _isAmbushed = value;
                OnIsAmbushedChanged.Invoke(_isAmbushed);
            }
        }
    }

    /// <summary>
    /// Editor-only sync. A zero cooldown (approximately), or the override, allows shooting.
    /// </summary>
    void OnValidate()
    {
        if (CanShootCooldownStat != null)
            CanShoot = CanShootOverride || Mathf.Approximately(CanShootCooldownStat.CurrentValue, 0);
    }
}
