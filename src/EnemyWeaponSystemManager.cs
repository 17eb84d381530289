/*
 * Lets an enemy's weapon system follow the enemy entity's permission to shoot, so CanShoot is kept
 * in step with the entity's OnCanShootChanged event between setup and reset, and any held trigger
 * is released when the system stops.
 */
using UnityEngine;

public class EnemyWeaponSystemManager : EntityWeaponSystemManager {

    //Private
    private EnemyInterface _enemyInterface;

    #region Unity Callbacks

    #endregion

    #region Custom Callbacks

    public override void Cache(TargetInterface ownerInterface) {
        //Cache Before OnCache
        base.Cache(ownerInterface);

        // The cast stays null when the owner is not an enemy interface, and OnSetup and OnReset
        // read it without a null check.
        _enemyInterface = _entityInterface as EnemyInterface;
    }

    //Setup
    private void SetCanShoot(bool value) {
        CanShoot = value;
    }

    public override void OnSetup() {
        base.OnSetup();

        if (_enemyInterface.EnemyEntity != null) {
            // The listener is added in OnSetup and removed in OnReset, so each setup/reset pair
            // leaves exactly one subscription.
            _enemyInterface.EnemyEntity.OnCanShootChanged.AddListener(SetCanShoot);
        }
    }

    //Start Stop & Reset
    public override void OnStop() {
        base.OnStop();

        if (IsShooting) {
            // Releasing here stops a weapon that was firing when the stop came from firing on into
            // the stopped state.
            ReleaseTrigger();
        }
    }

    public override void OnReset() {
        base.OnReset();

        if (_enemyInterface.EnemyEntity != null) {
            _enemyInterface.EnemyEntity.OnCanShootChanged.RemoveListener(SetCanShoot);
        }
    }
    #endregion
}
