using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameObjectTableProbability
{
	public AbstractGameObjectTable Table;
	public float RelativeProbability = 1.0f;
}

[CreateAssetMenu(menuName = "Data/GameObjectTable/CompositeGame Object Table", fileName = "CompositeGameObjectTable")]
public class CompositeGameObjectTable : AbstractGameObjectTable 
{
	public List<GameObjectTableProbability> ProbabilityList = new List<GameObjectTableProbability>();

	public override GameObject GetGameObject ()
	{
		// Each entry's table is picked in proportion to its RelativeProbability; an empty list
		// throws.
		float total = 0f;
		foreach (GameObjectTableProbability entry in ProbabilityList)
			total += entry.RelativeProbability;
		float roll = Random.Range(0f, total);
		foreach (GameObjectTableProbability entry in ProbabilityList)
		{
			roll -= entry.RelativeProbability;
			if (roll < 0f)
				return entry.Table.GetGameObject();
		}
		return ProbabilityList[ProbabilityList.Count - 1].Table.GetGameObject();
	}
}
