/*
 * ScriptableObject holding the list of stat setups an entity is filled from.
 */
using StatSystem;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Data/EntityStatData", fileName = "NewEntityStatData")]
public class EntityStatData : ScriptableObject
{
	/// <summary>
	/// Loads data serialized under the name DefaultStatsList.
	/// </summary>
	[FormerlySerializedAs("DefaultStatsList")]
	public List<StatSetupData> StatsList = new List<StatSetupData>();
}
