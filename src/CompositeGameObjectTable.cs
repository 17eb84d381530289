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
		// Each entry's table is picked in proportion to its RelativeProbability, or evenly when
		// every weight is 0; an empty list throws.
		return ProbabilityList[ProbabilityList.ConvertAll(entry => entry.RelativeProbability).GetRelativeChanceRollIndex()].Table.GetGameObject();
	}
}
