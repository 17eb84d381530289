/*
 * Gives a damage effect its owner: it finds the PlayerInterface above the passive ability's entity
 * and passes it to DamageEffect.CustomSetOwner. Apply must be called explicitly.
 */
using UnityEngine;
using StatSystem;
using Belvaren.Systems.TriggerEffect;

public class SetOwnerEffect : MonoBehaviour
{
    public AbstractPassiveAbility PassiveAbility;
    public EntityDamageEffect DamageEffect;

    public void Apply()
    {
        PlayerInterface playerInterface = PassiveAbility.DestroyableStatEntity.GetComponentInParent<PlayerInterface>();
        DamageEffect.CustomSetOwner(playerInterface);
    }
}
