/*
 * Stat kinds for health, shield, movement, weapons, ammo, timers, energy, pickups and damage.
 * Values are implicit, so each int is its position, for example Health 0 and Speed 4; inserting a
 * member renumbers all after it.
 */
using UnityEngine;

public enum StatType
{
	Health,
	Shield,
	ShieldRegenerationAmount,
	ShieldRegenerationDelay,
	Speed,
	EngineForce,
	BoostImpulse,
	AngularSpeed,
	WeaponDamageModifier,
    FireRateModifier,
    ProjectileAmmo,
    ExplosiveAmmo,
    WaveAmmo,
    CrystalAmmo,
    InvulnerableTime,
    HiddenTime,
    BoostCooldownTime,
    ActiveAbilityCooldownTime,
    ShootDisabledTime,
    DamageReceivedMultiplier,
    HealthRegenerationSpeed,
	AbsorbDamageAsAmmoModifier,
    ResourceDropAmountModifer,
    LootDropChanceModifier,
    Energy,
    EnergyRegenerationSpeed,
    EnergyDrainSpeed,
    HealthGainBonus,
    Accuracy,
    PickupRadius,
    BulletSpeed,
    BulletTargetKnockback,
	NegateReceivedDamage,
}
