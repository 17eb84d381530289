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
		// The integer Random.Range excludes its upper bound, so all indices are equally likely; an
		// empty list throws.
		return GameObjectList[Random.Range(0, GameObjectList.Count)].GameObject;
	}
}
