// Stand-in for Steamworks.NET's value types: AppId_t, CSteamID, CGameID, EResult and the user-stats callback structs.
using System;

namespace Steamworks
{
	public struct AppId_t : IEquatable<AppId_t>
	{
		public static readonly AppId_t Invalid = new AppId_t(0u);
		public uint m_AppId;

		public AppId_t(uint value) { m_AppId = value; }

		public static explicit operator AppId_t(uint value) { return new AppId_t(value); }
		public static explicit operator uint(AppId_t that) { return that.m_AppId; }
		public static bool operator ==(AppId_t x, AppId_t y) { return x.m_AppId == y.m_AppId; }
		public static bool operator !=(AppId_t x, AppId_t y) { return x.m_AppId != y.m_AppId; }
		public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
		public override bool Equals(object other) { return other is AppId_t && Equals((AppId_t)other); }
		public override int GetHashCode() { return m_AppId.GetHashCode(); }
		public override string ToString() { return m_AppId.ToString(); }
	}

	public struct CSteamID : IEquatable<CSteamID>
	{
		public ulong m_SteamID;

		public CSteamID(ulong ulSteamID) { m_SteamID = ulSteamID; }

		public bool IsValid() { return m_SteamID != 0ul; }
		public static explicit operator CSteamID(ulong value) { return new CSteamID(value); }
		public static explicit operator ulong(CSteamID that) { return that.m_SteamID; }
		public static bool operator ==(CSteamID x, CSteamID y) { return x.m_SteamID == y.m_SteamID; }
		public static bool operator !=(CSteamID x, CSteamID y) { return x.m_SteamID != y.m_SteamID; }
		public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
		public override bool Equals(object other) { return other is CSteamID && Equals((CSteamID)other); }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public override string ToString() { return m_SteamID.ToString(); }
	}

	/// <summary>A game id; for an application it is the app id in the low 24 bits (type app, no mod).</summary>
	public struct CGameID : IEquatable<CGameID>
	{
		public ulong m_GameID;

		public CGameID(ulong GameID) { m_GameID = GameID; }
		public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId & 0xFFFFFFul; }

		public bool IsValid() { return m_GameID != 0ul; }
		public static explicit operator CGameID(ulong value) { return new CGameID(value); }
		public static explicit operator ulong(CGameID that) { return that.m_GameID; }
		public static bool operator ==(CGameID x, CGameID y) { return x.m_GameID == y.m_GameID; }
		public static bool operator !=(CGameID x, CGameID y) { return x.m_GameID != y.m_GameID; }
		public bool Equals(CGameID other) { return m_GameID == other.m_GameID; }
		public override bool Equals(object other) { return other is CGameID && Equals((CGameID)other); }
		public override int GetHashCode() { return m_GameID.GetHashCode(); }
		public override string ToString() { return m_GameID.ToString(); }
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
		public CSteamID m_steamIDUser;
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
