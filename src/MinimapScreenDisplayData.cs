using UnityEngine;

[CreateAssetMenu(menuName = "Data/NavigationScreenDisplayData", fileName = "newNavigationScreenDisplayData")]
public class MinimapScreenDisplayData : ScriptableObject
{    
    /// <summary>
    /// One entry per content type or discovery state; IsEmpty makes the tile button use EmptyColor.
    /// </summary>
    [System.Serializable]
    public struct LegendItemDefinition
    {
        public string Text;
        public Sprite IconSprite; // sprite used for the type
        public Color IconColor; // color of the type and/or sprite
        public Color IconColorNonPresent;
        public Color OutlineColor; // background color for type / top border for discovery
        public bool IsEmpty;
        public bool IsInLegend;
        public int LegendIndex;
    }

    /// <summary>
    /// When set, every tile outline takes the current galaxy biome's hex outline colour.
    /// </summary>
    public bool OverrideWithGalaxyColor;
    public LegendItemDefinition[] SectorTypeDefinitions;
    public LegendItemDefinition[] SectorDiscoverabilityDefinitions;
    public Color EmptyColor = Color.gray;
}
