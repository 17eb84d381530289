/*
 * Serializable record of one galaxy: its biome ID and seed, plus shop, boss and cleared flags.
 */
using UnityEngine;

[System.Serializable]
public class GalaxyProgressData
{
    public string BiomeID = "Purple";

    public int Seed;

    public bool HadShop;

    public bool HadBoss;

    public bool ClearedAllSectors;

    public GalaxyProgressData(string biomeID, int seed)
    {
        this.BiomeID = biomeID;
        this.Seed = seed;
    }
}
