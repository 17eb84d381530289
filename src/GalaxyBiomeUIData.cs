/*
 * Holds per-biome UI presentation settings: hub background colours, sprites, a hex outline colour,
 * and string IDs for a nebula colour and sprite.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/BiomeData/GalaxyBiomeUIData", fileName = "GalaxyBiomeUIData")]
public class GalaxyBiomeUIData : ScriptableObject
{
    public List<Color> HubBackgroundColors = new List<Color>();

    public List<Sprite> UISprites = new List<Sprite>();

    public Color OverrideHexOutlineColor = Color.white;

    public string UINebulaColorID = "Shared_UI_Bg_NebulasBack";

    public string UINebulaSpriteID = "Purple Back Nebulas";
   
}
