/*
 * Holds weapon-part and buff prices in a ScriptableObject asset that is loaded from Resources on
 * first access. On that first access, the entries are indexed into dictionaries keyed by ID.
 * Weapon parts go into both maps and buffs only into the shared one. A lookup that misses logs a
 * warning and returns null.
 */
using UnityEngine;
using System.Collections.Generic;
using DallaTec;

[CreateAssetMenu(menuName = "Managers/PriceDataManager", fileName = "PriceDataManager")]
public class PriceDataManager : ScriptableObject
{
	private static PriceDataManager _instance;

	public static PriceDataManager Instance
	{
		get
		{
			// The first access loads the asset and builds the maps once; later calls reuse it.
			if (_instance == null)
			{
				_instance = Resources.Load<PriceDataManager>(RESOURCES_NAME);
				_instance.Initialize();
			}

			return _instance;
		}
	}

	[System.Serializable]
	public class PriceDescriptor
	{
		public int ShopPrice;
	}

	[System.Serializable]
	public class WeaponPartPriceDescriptor : PriceDescriptor
	{
		[IDString("WeaponComponentManager")]
		public string WeaponPartID;

		public int ComponentExchangePrice;

		public int LobbyPurchasePrice;
	}

	[System.Serializable]
	public class BuffPriceDescriptor : PriceDescriptor
	{
		[IDString("BuffDataManager")]
		public string BuffID;
	}

	private const string RESOURCES_NAME = "PriceDataManager";
	
	public List<WeaponPartPriceDescriptor> PartPriceDescriptors = new List<WeaponPartPriceDescriptor>();
	public List<BuffPriceDescriptor> BuffPriceDescriptors = new List<BuffPriceDescriptor>();

	/// <summary>
	/// Not serialized, so the maps start empty after a load and are filled only by Initialize.
	/// </summary>
	[System.NonSerialized]
	private Dictionary<string, WeaponPartPriceDescriptor> _partPriceMap = new Dictionary<string, WeaponPartPriceDescriptor>();
	[System.NonSerialized]
	private Dictionary<string, PriceDescriptor> _priceMap = new Dictionary<string, PriceDescriptor>();

	private void Initialize()
	{
		// Dictionary.Add throws on a duplicate key, so every ID must be unique across both lists,
		// including a part ID that matches a buff ID.
		for (int i = 0; i < PartPriceDescriptors.Count; i++)
		{
			_priceMap.Add(PartPriceDescriptors[i].WeaponPartID, PartPriceDescriptors[i]);
			_partPriceMap.Add(PartPriceDescriptors[i].WeaponPartID, PartPriceDescriptors[i]);
		}

		for (int i = 0; i < BuffPriceDescriptors.Count; i++)
		{
			_priceMap.Add(BuffPriceDescriptors[i].BuffID, BuffPriceDescriptors[i]);
		}
	}

	public static WeaponPartPriceDescriptor GetWeaponPriceDescriptorFor(string partId)
	{
		WeaponPartPriceDescriptor priceDescriptor;
		bool found = Instance._partPriceMap.TryGetValue(partId, out priceDescriptor);

		if (!found)
		{
			Debug.LogWarning("No price descriptor found for weapon \"" + partId + "\"");
		}

		return priceDescriptor;
	}

	public static BuffPriceDescriptor GetBuffPriceDescriptorFor(string buffId)
	{
		PriceDescriptor priceDescriptor;
		// Looks up the shared map, so a weapon-part ID passed here is found but fails the cast
		// with an InvalidCastException; a miss returns null.
		bool found = Instance._priceMap.TryGetValue(buffId, out priceDescriptor);

		if (!found)
		{
			Debug.LogWarning("No price descriptor found for buff \"" + buffId + "\"");
		}

		return (BuffPriceDescriptor)priceDescriptor;
	}
}
