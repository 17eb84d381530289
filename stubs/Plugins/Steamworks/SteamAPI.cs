// Stand-in for the Steam client via Steamworks.NET (SteamAPI, SteamUserStats, SteamUtils, SteamUser, SteamFriends): in-memory stats, callbacks on RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	/// <summary>
	/// Stand-in only: the in-memory Steam client. Reset() (for tests and the Host) clears every stat,
	/// achievement, queued callback and registration and shuts the API down.
	/// </summary>
	public static class SteamStandIn
	{
		public const uint AppId = 480u;
		public const ulong UserSteamId = 76561197960265729ul;
		public const string PersonaName = "Player";

		internal static bool Initialized;
		internal static bool StatsReceived;
		internal static readonly Dictionary<string, int> IntStats = new Dictionary<string, int>();
		internal static readonly Dictionary<string, bool> Achievements = new Dictionary<string, bool>();
		/// <summary>Achievements set since the last store, in the order they were set.</summary>
		internal static readonly List<string> NewlyAchieved = new List<string>();
		private static readonly Queue<KeyValuePair<Type, object>> Pending = new Queue<KeyValuePair<Type, object>>();
		private static readonly Dictionary<Type, List<Action<object>>> Handlers = new Dictionary<Type, List<Action<object>>>();

		public static void Reset()
		{
			Initialized = false;
			StatsReceived = false;
			IntStats.Clear();
			Achievements.Clear();
			NewlyAchieved.Clear();
			Pending.Clear();
			Handlers.Clear();
		}

		internal static ulong GameId { get { return new CGameID(new AppId_t(AppId)).m_GameID; } }

		internal static void Queue<T>(T callback) where T : struct { Pending.Enqueue(new KeyValuePair<Type, object>(typeof(T), callback)); }

		internal static void Register(Type type, Action<object> dispatch)
		{
			List<Action<object>> list;
			if (!Handlers.TryGetValue(type, out list)) Handlers[type] = list = new List<Action<object>>();
			list.Add(dispatch);
		}

		/// <summary>Delivers the callbacks queued so far; those queued by a handler wait for the next call.</summary>
		internal static void Deliver()
		{
			int count = Pending.Count;
			for (int i = 0; i < count && Pending.Count > 0; i++)
			{
				KeyValuePair<Type, object> item = Pending.Dequeue();
				if (item.Key == typeof(UserStatsReceived_t) && ((UserStatsReceived_t)item.Value).m_eResult == EResult.k_EResultOK) StatsReceived = true;
				List<Action<object>> list;
				if (!Handlers.TryGetValue(item.Key, out list)) continue;
				foreach (Action<object> h in list.ToArray())
				{
					try { h(item.Value); }
					catch (Exception e) { UnityEngine.Debug.LogException(e); }
				}
			}
		}
	}

	public static class SteamAPI
	{
		public static bool Init()
		{
			SteamStandIn.Initialized = true;
			return true;
		}

		public static void Shutdown()
		{
			SteamStandIn.Initialized = false;
			SteamStandIn.StatsReceived = false;
		}

		public static void RunCallbacks()
		{
			if (SteamStandIn.Initialized) SteamStandIn.Deliver();
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID() { return new AppId_t(SteamStandIn.AppId); }
	}

	public static class SteamUser
	{
		public static CSteamID GetSteamID() { return new CSteamID(SteamStandIn.UserSteamId); }
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return SteamStandIn.PersonaName; }
	}

	/// <summary>
	/// Stats and achievements of the current user. As in Steam, reads and writes fail (return false)
	/// until RequestCurrentStats has been answered with a UserStatsReceived_t; every stat and
	/// achievement name is taken as registered (stats start at 0, achievements locked).
	/// </summary>
	public static class SteamUserStats
	{
		private static bool Ready { get { return SteamStandIn.Initialized && SteamStandIn.StatsReceived; } }

		public static bool RequestCurrentStats()
		{
			if (!SteamStandIn.Initialized) return false;
			UserStatsReceived_t cb = new UserStatsReceived_t();
			cb.m_nGameID = SteamStandIn.GameId;
			cb.m_eResult = EResult.k_EResultOK;
			SteamStandIn.Queue(cb);
			return true;
		}

		/// <summary>Queues UserAchievementStored_t for each achievement unlocked since the last store, then UserStatsStored_t.</summary>
		public static bool StoreStats()
		{
			if (!Ready) return false;
			foreach (string name in SteamStandIn.NewlyAchieved) SteamStandIn.Queue(AchievementStored(name, 0u, 0u));
			SteamStandIn.NewlyAchieved.Clear();
			QueueStatsStored();
			return true;
		}

		public static bool GetStat(string pchName, out int pData)
		{
			pData = 0;
			if (!Ready || pchName == null) return false;
			SteamStandIn.IntStats.TryGetValue(pchName, out pData);
			return true;
		}

		public static bool SetStat(string pchName, int nData)
		{
			if (!Ready || pchName == null) return false;
			SteamStandIn.IntStats[pchName] = nData;
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = false;
			if (!Ready || pchName == null) return false;
			SteamStandIn.Achievements.TryGetValue(pchName, out pbAchieved);
			return true;
		}

		public static bool SetAchievement(string pchName)
		{
			if (!Ready || pchName == null) return false;
			bool achieved;
			SteamStandIn.Achievements.TryGetValue(pchName, out achieved);
			if (!achieved)
			{
				SteamStandIn.Achievements[pchName] = true;
				if (!SteamStandIn.NewlyAchieved.Contains(pchName)) SteamStandIn.NewlyAchieved.Add(pchName);
			}
			return true;
		}

		/// <summary>Shows progress (queues UserAchievementStored_t with the progress); sets nothing. False once the achievement is unlocked.</summary>
		public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress)
		{
			if (!Ready || pchName == null) return false;
			bool achieved;
			SteamStandIn.Achievements.TryGetValue(pchName, out achieved);
			if (achieved) return false;
			SteamStandIn.Queue(AchievementStored(pchName, nCurProgress, nMaxProgress));
			return true;
		}

		/// <summary>Resets every stat (and the achievements if asked) and stores the result, as Steam does.</summary>
		public static bool ResetAllStats(bool bAchievementsToo)
		{
			if (!SteamStandIn.Initialized) return false;
			SteamStandIn.IntStats.Clear();
			if (bAchievementsToo)
			{
				SteamStandIn.Achievements.Clear();
				SteamStandIn.NewlyAchieved.Clear();
			}
			QueueStatsStored();
			return true;
		}

		private static void QueueStatsStored()
		{
			UserStatsStored_t cb = new UserStatsStored_t();
			cb.m_nGameID = SteamStandIn.GameId;
			cb.m_eResult = EResult.k_EResultOK;
			SteamStandIn.Queue(cb);
		}

		private static UserAchievementStored_t AchievementStored(string name, uint cur, uint max)
		{
			UserAchievementStored_t cb = new UserAchievementStored_t();
			cb.m_nGameID = SteamStandIn.GameId;
			cb.m_rgchAchievementName = name;
			cb.m_nCurProgress = cur;
			cb.m_nMaxProgress = max;
			return cb;
		}
	}
}
