/// <summary>
/// Content a hex tile shows for navigation: None first, then arrival, portal, key, player, item,
/// shop or story.
/// </summary>
public enum HexTileNavigationContentType
{
    None,
    Arrival,
    Portal,
    Key,
    Player,
    Item,
    Shop,
    Story
}
