/*
 * A damage carrier whose damage-modifier and particle-collision hooks do nothing.
 */
using UnityEngine;

public class ParticleSystemWeapon : DamageCarrier
{
    public override void SetDamageModifier(float damageModifier)
    {

    }

    private void OnParticleCollision(GameObject other)
    {

    }
}
