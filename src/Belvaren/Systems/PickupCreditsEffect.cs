/*
 * Adds CreditsAmount to one credits counter shared by all players when triggered. An optional
 * visual is spawned from the pool when this effect is spawned, and another when it is picked up.
 * If the triggering object sits under a floating-text manager, that manager is told how many
 * credits were gained.
 */
using UnityEngine;
using Belvaren.Systems.TriggerEffect;


namespace Belvaren.Systems {
    public class PickupCreditsEffect : AbstractEffect {
        [Header("Effects")]
        public int CreditsAmount = 1;
        public GameObject SpawnedEffectPrefab;
        public GameObject PickedUpEffectPrefab;

        protected override void OnSpawnEnable() {
            base.OnSpawnEnable();

            if (SpawnedEffectPrefab != null) {
                Utilities.Pool.Instance.Spawn(SpawnedEffectPrefab.transform, this.transform.position, Quaternion.identity);
            }
        }
        public override void Trigger(GameObject gameObject) {
            // The credits go to the shared manager, not to the triggering object, so whichever
            // player touches the pickup raises the same total.
            PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits += CreditsAmount;

            // receive floating text
            PlayerEntityFloatingTextManager floatingText = gameObject.GetComponentInParent<PlayerEntityFloatingTextManager>();
            if (floatingText != null) {
                floatingText.PickupCredits(CreditsAmount);
            }

            // spawn a effect
            if (this.PickedUpEffectPrefab != null) {
                Utilities.Pool.Instance.Spawn(PickedUpEffectPrefab.transform, this.transform.position, Quaternion.identity);
            }
        }
    }
}
