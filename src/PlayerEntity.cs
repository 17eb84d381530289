/*
 * Fits the player's DestroyableStatEntity into the IInterfaceInitializable lifecycle. Awake and
 * the per-enable and per-disable hooks are empty, so the base enable and disable logic runs only
 * through OnStart and OnStop. Cache forces initialization and stores the PlayerInterface. OnSetup
 * takes the weapon manager from it and adds a health listener that only logs warnings.
 */
using UnityEngine;
using StatSystem;

public class PlayerEntity : DestroyableStatEntity, IHiddenableEntity, IInterfaceInitializable
{
    private EntityWeaponSystemManager _weaponManager;
    private PlayerInterface _playerInterface;

    #region NonCriticalDebug

    /// <summary>
    /// Only logs warnings when the weapon manager or its active weapon system is missing; it
    /// changes no state.
    /// </summary>
    private void OnHealthChangedListener(DestroyableStatEntity stat, float oldValue, float newValue)
    {
        if (_weaponManager == null)
        {
            Debug.LogWarning("Code Causality - Weapon manager is null!");
            return;
        }
        else if (_weaponManager.ActiveWeaponSystem == null)
        {
            Debug.LogWarning("Code Causality - Weapon manager Active Weapon System is null");
            return;
        }
    }

    #endregion NonCriticalDebug

    protected override void OnEachEnable()
    {
    }

    protected override void OnEachDisable()
    {
    }

    protected override void Awake()
    {
    }

    public void Cache(TargetInterface targetInterface)
    {
        ForceInitialize();

        // A non-PlayerInterface owner leaves this null, and OnSetup then skips fetching the weapon
        // manager.
        _playerInterface = targetInterface as PlayerInterface;
    }

    public void OnSetup()
    {
        if (_playerInterface != null)
        {
            _weaponManager = _playerInterface.WeaponSystemManager;
        }

        OnHealthChanged.AddListener(OnHealthChangedListener);
    }

    public void OnStart()
    {
        // Called explicitly, because the overridden OnEachEnable is empty.
        base.OnEachEnable();

        SetupCooldownBuffs();
    }

    public void OnStop()
    {
        base.OnEachDisable();
    }

    public void OnReset()
    {
    }
}
