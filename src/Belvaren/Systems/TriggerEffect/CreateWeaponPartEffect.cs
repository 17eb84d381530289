/*
 * Spawns a weapon-part pickup for WeaponID at this effect's position. The first argument is the
 * manager's HasDefinitionID result for the same id. The triggering object is ignored.
 */
using UnityEngine;
using UnityEngine.Events;
using Belvaren.Systems.TriggerEffect;

namespace Belvaren.Systems.TriggerEffect
{
    public class CreateWeaponPartEffect : AbstractEffect
    {
        public WeaponId WeaponID;

        public override void Trigger(GameObject gameObject)
        {
            WeaponComponentManager.Instance.SpawnPickup(WeaponComponentManager.Instance.HasDefinitionID(WeaponID), WeaponID, transform.position);
        }
    }
}
