/*
 * Player-specific layer over the entity weapon manager. It cycles weapon slots, rebuilds the
 * slot-0 component weapon when a weapon definition is added, and copies component additions,
 * removals and replacements onto the active system. Cache must run before OnSetup, which needs the
 * player interface to subscribe to the component manager's events; OnReset removes those
 * subscriptions. On weapons that must aim first, pressing the trigger starts a coroutine that
 * fires once the look rotation is close enough. Releasing the trigger or changing weapon stops
 * that coroutine.
 */
using UnityEngine;
using System.Collections;

public class PlayerWeaponSystemManager : EntityWeaponSystemManager
{
    private PlayerInterface _playerInterface;

    public bool IsDefaultWeaponActive
    {
        get { return ActiveWeaponSystemIndex == 0; }
    }

    /// <summary>
    /// Used as a modulus when cycling, so it must be at least 1.
    /// </summary>
    public int WeaponSlotCount = 1;

    public SafeEvent OnWeaponChanged = new SafeEvent();
    public SafeEvent OnAttemptFireOutOfAmmo = new SafeEvent();

    public override void Cache(TargetInterface targetInterface)
    {
        base.Cache(targetInterface);

        _playerInterface = _entityInterface as PlayerInterface;

        if (_playerInterface != null)
        {
            // The stat entity and the parent for spawned weapons come from the player interface,
            // so both stay unset when the cast fails.
            _statEntity = _playerInterface.PlayerEntity;
            WeaponInstanceParent = _playerInterface.ItemManager.FinalItemParent;
        }
        else
        {
            Debug.LogError("PlayerWeaponSystemManager -- Start -- no player interface present!");
        }
    }

    public override void OnSetup()
    {
        base.OnSetup();

        _playerInterface.PlayerWeaponComponentManager.OnWeaponComponentAdded.AddListener(OnWeaponComponentAdded);
        _playerInterface.PlayerWeaponComponentManager.OnWeaponComponentRemoved.AddListener(OnWeaponComponentRemoved);
        _playerInterface.PlayerWeaponComponentManager.OnWeaponComponentReplaced.AddListener(OnWeaponComponentReplaced);

        _playerInterface.PlayerWeaponComponentManager.OnWeaponDefinitionAdded.AddListener(OnWeaponDefinitionAdded);
        _playerInterface.PlayerWeaponComponentManager.OnWeaponDefinitionRemoved.AddListener(OnWeaponDefinitionRemoved);
        _playerInterface.PlayerWeaponComponentManager.OnWeaponDefinitionReplaced.AddListener(
            OnWeaponDefinitionReplaced);

        OnActiveWeaponChangedEvent.AddListener(OnActiveWeaponChangedListener);

        if (ActiveWeaponSystem != null)
        {
            // Runs the listener once for a weapon that was already active before subscription.
            OnActiveWeaponChangedListener(null, ActiveWeaponSystem);
        }
    }

    public override void OnReset()
    {
        base.OnReset();
        OnActiveWeaponChangedEvent.RemoveListener(OnActiveWeaponChangedListener);

        _playerInterface.PlayerWeaponComponentManager.OnWeaponComponentAdded.RemoveListener(OnWeaponComponentAdded);
        _playerInterface.PlayerWeaponComponentManager.OnWeaponComponentRemoved.RemoveListener(OnWeaponComponentRemoved);
        _playerInterface.PlayerWeaponComponentManager.OnWeaponComponentReplaced.RemoveListener(OnWeaponComponentReplaced);

        _playerInterface.PlayerWeaponComponentManager.OnWeaponDefinitionAdded.RemoveListener(OnWeaponDefinitionAdded);
        _playerInterface.PlayerWeaponComponentManager.OnWeaponDefinitionRemoved.RemoveListener(OnWeaponDefinitionRemoved);
        _playerInterface.PlayerWeaponComponentManager.OnWeaponDefinitionReplaced.RemoveListener(
            OnWeaponDefinitionReplaced);
    }

    public void NextWeapon()
    {
        int testIndex = ActiveWeaponSystemIndex;
        // Wraps forward: with 3 slots, index 2 goes to 0. An empty or out-of-range target slot
        // falls back to slot 0.
        testIndex = (testIndex + 1) % WeaponSlotCount;
        if (WeaponSystems.Count <= testIndex || WeaponSystems[testIndex] == null)
        {
            testIndex = 0;
        }

        int oldIndex = ActiveWeaponSystemIndex;
        ActiveWeaponSystemIndex = testIndex;
        // Fires only when the index actually changed, so cycling with a single usable slot is
        // silent.
        if (oldIndex != ActiveWeaponSystemIndex)
        {
            OnWeaponChanged.Invoke();
        }
    }

    public void PreviousWeapon()
    {
        int testIndex = ActiveWeaponSystemIndex;
        // Adding WeaponSlotCount first keeps the value non-negative, because C# % keeps the sign.
        // Index 0 with 3 slots gives (0+3-1)%3 = 2 instead of -1.
        testIndex = (testIndex + WeaponSlotCount - 1) % WeaponSlotCount; //Weird rotation stuff to cover -1 scenarios
        if (WeaponSystems.Count <= testIndex || WeaponSystems[testIndex] == null)
        {
            testIndex = 0;
        }

        int oldIndex = ActiveWeaponSystemIndex;
        ActiveWeaponSystemIndex = testIndex;
        if (oldIndex != ActiveWeaponSystemIndex)
        {
            OnWeaponChanged.Invoke();
        }
    }

    protected override void RefreshAmmo()
    {
        base.RefreshAmmo();

        BaseWeaponSystem active = ActiveWeaponSystem;
        // The implicit bool on a Unity object checks that it exists and is not destroyed.
        if (active && !active.HasAnyAmmo)
        {
            StopShooting();

            // Running dry stops firing, then notifies listeners.
            OnAttemptFireOutOfAmmo.Invoke();
        }
    }

    private void OnActiveWeaponChangedListener(BaseWeaponSystem oldSystem, BaseWeaponSystem newSystem)
    {
        if (_isRotationWaitCoroutineStarted)
        {
            // Stopping by name only affects coroutines started by name, which is how PressTrigger
            // starts this one. The started flag is cleared in ReleaseTrigger, not here.
            StopCoroutine("RotationWaitCoroutine");
        }
    }

    public override void SpendAmmo()
    {
        base.SpendAmmo();
        // Every spent shot is also reported to the component manager.
        _playerInterface.PlayerWeaponComponentManager.ReportShotFired();
    }

    private bool _isRotationWaitCoroutineStarted = false;

    public override void PressTrigger()
    {
        if (ActiveWeaponSystem.AllowShootingBeforeRotated)
        {
            base.PressTrigger();
        }
        else
        {
            // The flag stops a second wait from starting while one is pending.
            if (!_isRotationWaitCoroutineStarted)
            {
                _isRotationWaitCoroutineStarted = true;
                StartCoroutine("RotationWaitCoroutine");
            }
        }
    }

    private IEnumerator RotationWaitCoroutine()
    {
        // Marks the weapon as shooting during the wait, before the real trigger press.
        ActiveWeaponSystem.ForceSetIsShooting(true);
        // Checked once per frame until the look-rotation difference is within the weapon's
        // allowance.
        while (_playerInterface.EntityMovement.GetLookRotationDifference() > ActiveWeaponSystem.AllowedRotationDifference)
        {
            yield return null;
        }
        base.PressTrigger();
        // Waits one more frame before clearing the flag, so a press in the same frame cannot start
        // a second wait.
        yield return null;
        _isRotationWaitCoroutineStarted = false;
    }

    public override void ReleaseTrigger()
    {
        StopCoroutine("RotationWaitCoroutine");
        _isRotationWaitCoroutineStarted = false;
        base.ReleaseTrigger();
    }

    /// <summary>
    /// Replaces the base physics step with rotation followed by system updates, without calling
    /// base.FixedUpdate.
    /// </summary>
    protected override void FixedUpdate()
    {
        RotateIfAvailable();
        UpdateSystems();
    }

    /// <summary>
    /// Destroys the active system's GameObject after unequipping slot 0, then spawns a component
    /// weapon for the new definition and equips it in slot 0.
    /// </summary>
    public void OnWeaponDefinitionAdded(WeaponDefinitionInstance newWD)
    {
        if (ActiveWeaponSystem != null)
        {
            BaseWeaponSystem last = ActiveWeaponSystem;
            UnequipWeaponSystem(0);
            Destroy(last.gameObject);
        }

        // Spawned with no components; later component events add them to the active system.
        ComponentWeaponSystem newSystem = WeaponComponentManager.Spawn(newWD.Definition,
                                                                       new WeaponComponent[0]);
        newSystem.transform.parent = WeaponInstanceParent;
        newSystem.transform.localRotation = Quaternion.identity;
        newSystem.transform.localPosition = Vector3.zero;
        newSystem.Initialize(_playerInterface, newWD.Definition);
        EquipWeaponSystem(0, newSystem);
    }

    public void OnWeaponDefinitionRemoved(WeaponDefinition oldWD)
    {
    }

    /// <summary>
    /// Swaps the definition on the existing system in place instead of respawning it.
    /// </summary>
    public void OnWeaponDefinitionReplaced(WeaponDefinition oldWD, WeaponDefinitionInstance newWD)
    {
        if (ActiveWeaponSystem == null)
        {
            Debug.LogWarning("Replacing a weapon definition where none existed before?");
        }
        else
        {
            (ActiveWeaponSystem as ComponentWeaponSystem).Definition = newWD.Definition;
        }
    }

    /// <summary>
    /// The slot argument is not read. The component goes onto the active system, which must be a
    /// ComponentWeaponSystem.
    /// </summary>
    public void OnWeaponComponentAdded(int slot, WeaponComponentInstance newWC)
    {
        if (newWC.Component != null)
        {
            (ActiveWeaponSystem as ComponentWeaponSystem).AddWeaponComponent(newWC.Component);
        }
    }

    public void OnWeaponComponentRemoved(int slot, WeaponComponent oldWC)
    {
        if (oldWC != null)
        {
            (ActiveWeaponSystem as ComponentWeaponSystem).RemoveWeaponComponent(oldWC);
        }
    }

    /// <summary>
    /// A replacement is a removal followed by an addition, and either side may be empty.
    /// </summary>
    public void OnWeaponComponentReplaced(int slot, WeaponComponent oldWC, WeaponComponentInstance newWC)
    {
        if (oldWC != null)
        {
            (ActiveWeaponSystem as ComponentWeaponSystem).RemoveWeaponComponent(oldWC);
        }

        if (newWC.Component != null)
        {
            (ActiveWeaponSystem as ComponentWeaponSystem).AddWeaponComponent(newWC.Component);
        }
    }
}
