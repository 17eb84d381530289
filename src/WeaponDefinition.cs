/*
 * A ScriptableObject holding a weapon's base data: firing mode, spread and fire-rate properties,
 * clip sizing and timing, firing shape, optional charging, bullets and muzzle display. Its Spawn
 * context-menu action builds a ComponentWeaponSystem from this definition alone through
 * WeaponComponentManager.Spawn.
 */
using System;
using UnityEngine;
using DallaTec;
using Utilities;

[CreateAssetMenu(menuName = "Data/WeaponDefinition", fileName = "NewWeaponDefinition")]
public class WeaponDefinition : BaseWeaponPart
{
    #region BaseData

    #region Firing behaviour
    [Header("Logic Data")]

    public FiringType Type;
    public enum FiringType
    {
        Automatic,
        SemiAutomatic
    }

    public WeaponPropertySingle SpreadAngle;

    public WeaponPropertySingle FireRate;

    public float FirstClipDelay;

    public int ClipSize;

    public float TimeBetweenClips;

    public BaseFiringShapeDefinition FiringShape;

    public bool DoCharging;
    [ConditionalHide("DoCharging")]
    public ChargingDefinition Charge;

    public bool EmptyClipsOnReleaseTrigger;

    public bool LockClipSourceTransform;

    #endregion

    [Header("Projectiles")]
    public AbstractBullet Bullet;

    public AbstractBullet SubBullet;

    [Header("Gameplay Display Data")]
    public GameObject MuzzlePrefab;
    public bool AllowAimChangeBeforeClipDone = true;

    #endregion ----- BaseData ------

    #region Easier Testing ------

    [ContextMenu("Spawn")]
    public void Spawn()
    {
        // An empty modifier array adds no components to the spawned system.
        WeaponComponentManager.Spawn(this, new WeaponComponent[0]);
    }

    #endregion
}
