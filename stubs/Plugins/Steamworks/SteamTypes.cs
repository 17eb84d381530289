// Stand-in for Steamworks.NET's value types: AppId_t, CSteamID, CGameID, EResult and the user-stats callback structs.
namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value) { m_AppId = value; }
	}

	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong ulSteamID) { m_SteamID = ulSteamID; }

		public override string ToString() { return m_SteamID.ToString(); }
	}

	/// <summary>A game id; for an application it is the app id in the low 24 bits (type app, no mod).</summary>
	public struct CGameID
	{
		public ulong m_GameID;

		public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId & 0xFFFFFFul; }

		public static explicit operator ulong(CGameID that) { return that.m_GameID; }
	}

	public enum EResult
	{
		k_EResultNone = 0,
		k_EResultOK = 1,
		k_EResultFail = 2,
		k_EResultNoConnection = 3,
		k_EResultInvalidParam = 8,
		k_EResultFileNotFound = 9,
		k_EResultBusy = 10,
		k_EResultTimeout = 16,
	}

	/// <summary>Sent after RequestCurrentStats, once the user's stats and achievements are loaded.</summary>
	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	/// <summary>Sent after StoreStats, with the result of the store.</summary>
	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	/// <summary>Sent when an achievement is stored unlocked (max progress 0) or its progress is indicated.</summary>
	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}
}
