/// <summary>
/// Discovery state of a hex tile, from Undiscovered through DiscoveredUnknown, Visited and
/// DiscoveredKnown.
/// </summary>
public enum HexTileDiscoverStateType
{
    Undiscovered,
    DiscoveredUnknown,
    Visited,
    DiscoveredKnown
}
