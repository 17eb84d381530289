/*
 * Defines an entity as a ScriptableObject: stats to copy into a StatEntity, visual variants,
 * effect prefabs, an ability ID and loot settings. Fill applies each StatSetupData in order and
 * logs, without stopping, any stat the entity lacks. SetRepresentationToData picks one variant by
 * index and hands its sprite and collider, plus the shared trail prefab, to a representation
 * controller.
 */
using StatSystem;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class EntityLootDropData
{
	[System.Serializable]
	public struct EntityLootDrop
	{
		public LootType Type;
		[Range(0.0f, 1.0f)]
		public float Chance;
		public int MinCount;
		public int MaxCount;
	}

	public int MinMoneyCount;
	public int MaxMoneyCount;

	public bool DropsMoney = true;
	[Range(0.0f, 1.0f)]
	public float DropMoneyChance = 1;

	public System.Collections.Generic.List<EntityLootDrop> Drops = new System.Collections.Generic.List<EntityLootDrop>();
}

[CreateAssetMenu(menuName = "Data/Entity Data/Entity Data", fileName = "NewEntityData")]
public class EntityData : ScriptableObject
{
	[System.Serializable]
	public struct RepresentationDefinition
	{
		public Sprite Sprite;
		public GameObject ColliderPrefab;
	}

	public string ID;

    public string DisplayName;
    public string DisplayDescription;

	public EntityStatData StatData;

	[Header("Graphics")]
	public GameObject TrailPrefab;

	/// <summary>
	/// FormerlySerializedAs loads values serialized under the name ShipColliderPrefab, and the
	/// field is hidden in the inspector.
	/// </summary>
	[FormerlySerializedAs("ShipColliderPrefab")]
	[Header("Physics")]
	[HideInInspector]
	public GameObject ColliderPrefab;

	public GameObject EngineIdleEffectPrefab;

	[Header("Active Ability")]
	public string ActiveAbilityID;

	public float ThreatLevel = 1;
	public System.Collections.Generic.List<RepresentationDefinition> Variants = new System.Collections.Generic.List<RepresentationDefinition>();

	[Header("Loot")]
	public EntityLootDropData Loot = new EntityLootDropData();

	public virtual void Fill(StatEntity entity)
	{
		// A missing stat data asset or stat list logs an error and leaves the entity untouched.
		if (StatData == null || StatData.StatsList == null)
		{
			Debug.LogError("No statdata or statlist for " + entity, entity);

			return;
		}

		for (int i = 0; i < StatData.StatsList.Count; i++)
		{
			StatSetupData statSetupData = StatData.StatsList[i];
			bool isApplied = statSetupData.Apply(entity);

			if (!isApplied)
			{
				Debug.LogError("EntityData -- Fill -- provided stat entity doesn't have stat of type " + statSetupData.StatType, entity);
			}
		}

	}

	public virtual void SetRepresentationToData(EntityRepresentationController representationController, int variantIndex)
	{
		// A negative index only warns. An index at or past the count logs an error, for example
		// index 2 with two variants.
		if (variantIndex < 0)
		{
			Debug.LogWarning("Variant index set to -1");
			return;
		}

		if (Variants.Count <= variantIndex)
		{
			Debug.LogError("An entity has no variant @index " + variantIndex + "! " + representationController, representationController);
			return;
		}

		RepresentationDefinition definition = Variants[variantIndex];

		representationController.SetSprite(definition.Sprite);
		representationController.SetCollider(definition.ColliderPrefab);
		representationController.SetTrails(TrailPrefab);
	}
}
