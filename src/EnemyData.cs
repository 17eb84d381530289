/*
 * Enemy definition extending EntityData. Stat filling also applies the gameplay settings' enemy
 * modifier, and the weapon IDs listed here are spawned and attached under an enemy's weapon
 * parent.
 */
using Belvaren.Data.GameplaySettings;
using StatSystem;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Entity Data/Enemy Data", fileName = "NewEnemyData")]
public class EnemyData : EntityData
{
	[Header("Weapons")]
	public System.Collections.Generic.List<string> WeaponDefinitions;

	public override void Fill(StatEntity entity)
	{
		// Base stats go in first so the modifier acts on filled values.
		base.Fill(entity);

		GameplaySettings.EntityStatModifier modifier = GameplaySettings.Instance.GetEnemyModifier();
		if (modifier != null)
		{
			modifier.Apply(entity);
        }
	}

	public void SpawnAndEquipWeapons(EnemyInterface enemyInterface)
	{
		if (WeaponDefinitions != null)
		{
			for (int i = 0; i < WeaponDefinitions.Count; i++)
			{
                if(enemyInterface.WeaponSystemManager == null)
                {
					Debug.LogError(enemyInterface.WeaponSystemManager, enemyInterface.gameObject);
                }

				// IDs that are not found are logged and skipped, and the remaining weapons still
				// spawn.
				WeaponDefinition definition = WeaponComponentManager.Instance.GetDefinitionByID(WeaponDefinitions[i]);

				if (definition == null)
				{
					Debug.LogError("WEAPON ID " + WeaponDefinitions[i] + " not FOUND!!!", this);
					continue;
				}

				ComponentWeaponSystem spawnedWeaponSystem = WeaponComponentManager.Spawn(definition);

				spawnedWeaponSystem.transform.SetParent(enemyInterface.WeaponSystemManager.WeaponInstanceParent);


				// SetParent keeps the world pose by default, so local rotation and position are
				// reset to put the weapon at the parent's origin.
				spawnedWeaponSystem.transform.localRotation = Quaternion.identity;
				spawnedWeaponSystem.transform.localPosition = Vector3.zero;
			}
		}
	}
}
