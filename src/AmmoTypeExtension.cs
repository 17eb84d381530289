/*
 * Converts each of the four ammo kinds to its ammo stat and back again.
 */
using UnityEngine;

public static class AmmoTypeExtension
{
    public static StatType ToStatType(this AmmoType ammoType)
    {
        switch (ammoType)
        {
            case AmmoType.Projectile: return StatType.ProjectileAmmo;
            case AmmoType.Explosive: return StatType.ExplosiveAmmo;
            case AmmoType.Wave: return StatType.WaveAmmo;
            case AmmoType.Crystal: return StatType.CrystalAmmo;
        }
        // Any ammo type outside the four cases maps to Health.
        return StatType.Health;
    }

    public static AmmoType ToAmmoType(this StatType statType)
    {
        switch (statType)
        {
            case StatType.ProjectileAmmo: return AmmoType.Projectile;
            case StatType.ExplosiveAmmo: return AmmoType.Explosive;
            case StatType.WaveAmmo: return AmmoType.Wave;
            case StatType.CrystalAmmo: return AmmoType.Crystal;
        }
        // Any stat that is not an ammo stat maps to Projectile, so Health does not map back to
        // itself.
        return AmmoType.Projectile;
    }
}
