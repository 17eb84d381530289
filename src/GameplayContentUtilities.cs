/// <summary>
/// Turns the gameplay content of a galaxy cell into what the minimap shows for it.
/// </summary>
public static class GameplayContentUtilities
{
	/// <summary>
	/// A cell with both a portal and an arrival shows the portal; a key-or-item cell shows the key;
	/// a boss cell shows nothing, as the minimap has no boss marker.
	/// </summary>
	public static HexTileNavigationContentType HexTileContentToNavigationContent(SituationGameplayContentType contentType)
	{
		switch (contentType)
		{
			case SituationGameplayContentType.Portal:
			case SituationGameplayContentType.PortalAndArrival:
				return HexTileNavigationContentType.Portal;
			case SituationGameplayContentType.Key:
			case SituationGameplayContentType.KeyOrItem:
				return HexTileNavigationContentType.Key;
			case SituationGameplayContentType.Arrival:
				return HexTileNavigationContentType.Arrival;
			case SituationGameplayContentType.Item:
				return HexTileNavigationContentType.Item;
			case SituationGameplayContentType.Shop:
				return HexTileNavigationContentType.Shop;
			case SituationGameplayContentType.Story:
				return HexTileNavigationContentType.Story;
			default:
				return HexTileNavigationContentType.None;
		}
	}
}
