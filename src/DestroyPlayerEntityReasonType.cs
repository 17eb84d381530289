/// <summary>
/// Reason a player entity is destroyed: kicked, lobby picking, or gameplay death.
/// </summary>
public enum DestroyPlayerEntityReasonType
{
    KickPlayer,
    LobbyPicking,
    GameplayDeath
}
