using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameObjectTableProbability
{
	public AbstractGameObjectTable Table;
	public float RelativeProbability;
}

[CreateAssetMenu(menuName = "Data/GameObjectTable/CompositeGame Object Table", fileName = "CompositeGameObjectTable")]
public class CompositeGameObjectTable : AbstractGameObjectTable 
{
	public List<GameObjectTableProbability> ProbabilityList = new List<GameObjectTableProbability>();

	public override GameObject GetGameObject ()
	{
		// Each entry is equally likely and RelativeProbability is not read; an empty list throws
		// ArgumentOutOfRangeException.
		return ProbabilityList[Random.Range(0, ProbabilityList.Count)].Table.GetGameObject();
	}
}
