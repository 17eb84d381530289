/*
 * Weighted table of prefabs: GetGameObject rolls a number within the summed weights and returns
 * the entry whose range the roll falls in.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameObjectProbability
{
	public GameObject GameObject;
	public float RelativeProbability = 1.0f;
}

[CreateAssetMenu(menuName = "Data/GameObjectTable/List Game Object Table", fileName = "ListGameObjectTable")]
public class ListGameObjectTable : AbstractGameObjectTable 
{
	public List<GameObjectProbability> GameObjectList = new List<GameObjectProbability>();

	public override GameObject GetGameObject ()
	{
		// Each entry is picked in proportion to its RelativeProbability; an empty list throws.
		float total = 0f;
		foreach (GameObjectProbability entry in GameObjectList)
			total += entry.RelativeProbability;
		float roll = Random.Range(0f, total);
		foreach (GameObjectProbability entry in GameObjectList)
		{
			roll -= entry.RelativeProbability;
			if (roll < 0f)
				return entry.GameObject;
		}
		// This is reached when the roll equals the total or when all weights are 0. For example,
		// weights 1 and 3 with a roll of 4 end at exactly 0, not below it.
		return GameObjectList[GameObjectList.Count - 1].GameObject;
	}
}
