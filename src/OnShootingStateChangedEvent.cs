/*
 * Raises OnEnterState when the watched manager's active component weapon enters TargetState and
 * OnExitState when it leaves it. The manager's active-weapon event moves the state listener from
 * the old weapon to the new one. Enabling subscribes and hooks the current weapon, and disabling
 * removes both subscriptions.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnShootingStateChangedEvent : PoolSpawnedMonoBehaviour {

    public ComponentWeaponSystem.WeaponSystemState TargetState;

    public EntityWeaponSystemManager TargetWeaponSystemManager;

    private ComponentWeaponSystem _weaponSystem;

    public UnityEvent OnEnterState = new UnityEvent();
    public UnityEvent OnExitState = new UnityEvent();

    protected override void OnEachEnable() {
        base.OnEachEnable();

        TargetWeaponSystemManager.OnActiveWeaponChangedEvent.AddListener(ActiveWeaponChangeListener);

        //Initialize for other case
        _weaponSystem = TargetWeaponSystemManager.ActiveWeaponSystem as ComponentWeaponSystem;
        // Passing null as the old weapon only hooks the current weapon. Disable unhooks it, so
        // enabling again does not add its listener twice.
        ActiveWeaponChangeListener(null, TargetWeaponSystemManager.ActiveWeaponSystem);
    }

    protected override void OnEachDisable() {
        base.OnEachDisable();

        TargetWeaponSystemManager.OnActiveWeaponChangedEvent.RemoveListener(ActiveWeaponChangeListener);

        if (_weaponSystem != null) {
            _weaponSystem.OnStateChanged.RemoveListener(WeaponStateChangeListener);
            _weaponSystem = null;
        }
    }

    /// <summary>
    /// The old weapon is unhooked only if it is the one tracked here, so a weapon this object never
    /// hooked is left alone.
    /// </summary>
    private void ActiveWeaponChangeListener(BaseWeaponSystem oldw, BaseWeaponSystem neww) {
        //Old
        if (oldw != null && oldw == _weaponSystem) {
            (oldw as ComponentWeaponSystem).OnStateChanged.RemoveListener(WeaponStateChangeListener);
        }

        //New
        if (neww != null) {
            ComponentWeaponSystem componentWeaponSys  = neww as ComponentWeaponSystem;

            if (componentWeaponSys != null) {
                componentWeaponSys.OnStateChanged.AddListener(WeaponStateChangeListener);
            }
                
            // Any non-null new weapon replaces the tracked one; a weapon that is not a
            // ComponentWeaponSystem is stored as null, so nothing is hooked.
            _weaponSystem = componentWeaponSys;
        }
    }

    private void WeaponStateChangeListener(ComponentWeaponSystem.WeaponSystemState arg1, ComponentWeaponSystem.WeaponSystemState arg2) {
        // A change to the same state raises neither event.
        if (arg1 == arg2)
            return;

        // Entering is checked first; the exit branch runs only when the old state was TargetState
        // and the new one is not.
        if (arg2 == TargetState)
            OnEnterState.Invoke();
        else if (arg1 == TargetState)
            OnExitState.Invoke();
    }
}
