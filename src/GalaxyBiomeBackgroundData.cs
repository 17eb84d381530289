/*
 * Asset that references one prefab as a galaxy biome's main background.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/BiomeData/GalaxyBiomeBackgroundData", fileName = "GalaxyBiomeBackgroundData")]
public class GalaxyBiomeBackgroundData : ScriptableObject
{

    public GameObject MainPrefab;
}
