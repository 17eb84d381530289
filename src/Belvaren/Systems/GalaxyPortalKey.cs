/*
 * Works as a collectible key. When its object comes out of the pool it spawns an optional arrival
 * effect, and when triggered it adds one to the player key count and spawns an optional pickup
 * effect where it stands.
 */
using UnityEngine;
using Belvaren.Systems.TriggerEffect;
using Belvaren.Data;
using Belvaren.Systems;
using Utilities;

namespace Belvaren.Systems
{
	/// <summary>
	/// Stores the number in the PlayerKeyManager
	/// </summary>
	public class GalaxyPortalKey : AbstractEffect
	{
		public GameObject SpawnedEffectPrefab;
		public GameObject PickedUpEffectPrefab;

		protected override void OnSpawnEnable()
		{
			base.OnSpawnEnable();
			if(SpawnedEffectPrefab != null)
			{
				Pool.Instance.Spawn(SpawnedEffectPrefab.transform, this.transform.position, Quaternion.identity);
			}
		}

		public override void Trigger(GameObject gameObject)
		{
			// The count is kept on the single shared manager, so keys collected anywhere add to
			// one running total.
			var playerKeyManager = PlayerReferenceManager.Instance.SharedPlayerKeyManager;
			playerKeyManager.CurrentGalaxyPortalKeyCount++;
			
			if(PickedUpEffectPrefab != null)
			{
				Pool.Instance.Spawn(PickedUpEffectPrefab.transform, this.transform.position, Quaternion.identity);
			}
		}
	}
}
