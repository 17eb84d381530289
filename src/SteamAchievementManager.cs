/*
 * Implements the achievement provider on Steamworks. Initialize registers Steam callbacks and
 * builds one runtime entry per achievement data asset. Update first requests current stats, and
 * OnUserStatsReceived marks them valid, copies each achievement's unlocked state and fires the
 * Initialize callback once. After that, stat and achievement writes only raise _shouldStoreStats,
 * and Update uploads them.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class SteamAchievementManager : AbstractAchievementManager
{
    /// <summary>
    /// Pairs a Steam stat API name with the value at which its achievement unlocks.
    /// </summary>
    [Serializable]
    public class Stat
    {
        public string APIName;
        public uint MaxCount;
        public Stat(string apiName, uint maxCount)
        {
            APIName = apiName;
            MaxCount = maxCount;
        }
    }

    /// <summary>
    /// Filled by Initialize, one entry per data asset; IsAchieved is later copied from Steam.
    /// </summary>
    [Header("Runtime-Filled from AchievementRuntimeManager")] public List<AchievementRuntimeData> Achievements = new List<AchievementRuntimeData>();

    /// <summary>
    /// Empty by default, in which case GetStatMaxValue returns 0 for every stat.
    /// </summary>
    [Header("TODO: Fill if used")] public Stat[] Stats = new Stat[0];

    public bool IsInitialized = false;
    private CGameID _steamGameID;
    private bool _didRequestStats = false;
    private bool _areStatsValid = false;
    private bool _shouldStoreStats = false;

    /// <summary>
    /// Kept in fields so the Steamworks.NET registrations stay referenced for the manager's
    /// lifetime.
    /// </summary>
    protected Callback<UserStatsReceived_t> _UserStatsReceivedCallback;
    protected Callback<UserStatsStored_t> _UserStatsStoredCallback;
    protected Callback<UserAchievementStored_t> _UserAchievementStoredCallback;

    private bool _didUseCallback = false;
    /// <summary>
    /// The Initialize callback, run at most once, guarded by _didUseCallback.
    /// </summary>
    private Action _callback;

    /// <summary>
    /// Stores the callback even when Steam is not running, but then no stats are requested and the
    /// callback is never run.
    /// </summary>
    public override void Initialize(Action callback)
    {
        _callback = callback;

        if (!SteamManager.Initialized)
        {
            // The Steam Manager hasn't been initialized yet so we just fail silently here to avoid breaking the rest of the Achievement build
            // This will occur when the Steam Client is not open, for example.
        }
        else
        {
            IsInitialized = true;
            _steamGameID = new CGameID(SteamUtils.GetAppID());

            _UserStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            _UserStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            _UserAchievementStoredCallback = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

            _didRequestStats = false;
            _areStatsValid = false;
        }

        // Create all runtime achievements.
        // This MUST be done on every startup as the data is generated on the fly from the static asset's data
        var datas = AchievementDataManager.Instance.AchievementData;
        // Entries are appended, one per data asset, whether or not Steam initialized.
        for (int i = 0; i < datas.Count; i++)
        {
            Achievements.Add(new AchievementRuntimeData() { APIName = datas[i].ApiID});
        }
    }

    /// <summary>
    /// Reads Steam's locally cached value, which is meaningful only after stats were received.
    /// </summary>
    public int GetStat(string statToSet)
    {
        int currentValue;
        SteamUserStats.GetStat(statToSet, out currentValue);
        return currentValue;
    }

    private uint GetStatMaxValue(string stat)
    {
        for (int i = 0; i < Stats.Length; i++)
        {
            var statData = Stats[i];
            if (statData.APIName == stat)
            {
                return statData.MaxCount;
            }
        }

        // A name missing from Stats yields 0.
        return 0;
    }

    public void SetStat(string statToSet, int newValue)
    {
        // Only marks the data for upload. Update sends it once stats are valid.
        SteamUserStats.SetStat(statToSet.ToString(), newValue);
        _shouldStoreStats = true;
    }

    /// <summary>
    /// Reads, adds one, shows Steam's progress notice, writes back, and unlocks when the new value
    /// equals the max exactly. With MaxCount 10 and a stored 9, the value becomes 10 and the
    /// achievement unlocks.
    /// </summary>
    public void IncrementStat(string achievementInProgress, string statToIncrement)
    {
        int currentValue = GetStat(statToIncrement);
        currentValue++;
        SteamUserStats.IndicateAchievementProgress(achievementInProgress.ToString(), (uint)currentValue, GetStatMaxValue(statToIncrement));
        SetStat(statToIncrement, currentValue);
        if (currentValue == GetStatMaxValue(statToIncrement))
        {
            UnlockAchievement(achievementInProgress);
        }
    }

    /// <summary>
    /// Unlocks only when the caller's progressValue equals the stat's max. newValue itself is not
    /// compared.
    /// </summary>
    public void SetStat(string achievementInProgress, string statToSet, int newValue, uint progressValue)
    {
        SetStat(statToSet, newValue);
        if (progressValue == GetStatMaxValue(statToSet))
        {
            UnlockAchievement(achievementInProgress);
        }
    }

    /// <summary>
    /// Requests stats until the request call succeeds. Once OnUserStatsReceived marks them valid,
    /// it uploads pending writes.
    /// </summary>
    void Update()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        if (!_didRequestStats)
        {
            if (!SteamManager.Initialized)
            {
                _didRequestStats = true;
                return;
            }

            // If the request call returns false, the flag stays false and it is retried next
            // frame.
            var didRequestStats = SteamUserStats.RequestCurrentStats();
            _didRequestStats = didRequestStats;
        }

        if (!_areStatsValid)
        {
            return;
        }

        // Writes flagged by SetStat or UnlockAchievement wait here until stats are valid.
        if (_shouldStoreStats)
        {
            bool success = SteamUserStats.StoreStats();
            _shouldStoreStats = !success; // Retry until we get in
        }
    }

    /// <summary>
    /// Ignores callbacks for other game IDs. Stats are marked valid only on an OK result.
    /// </summary>
    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if ((ulong)_steamGameID == pCallback.m_nGameID)
        {
            if (pCallback.m_eResult == EResult.k_EResultOK)
            {
                Debug.Log("Received stats and achievements from Steam\n");
                _areStatsValid = true;

                // Load achievements
                foreach (AchievementRuntimeData achievement in this.Achievements)
                {
                    // The out argument writes straight into the entry's IsAchieved. The return
                    // value only says whether Steam knew the name.
                    bool isAchieved = SteamUserStats.GetAchievement(achievement.APIName.ToString(), out achievement.IsAchieved);
                    if (!isAchieved)
                    {
                        Debug.LogError("SteamUserStats.GetAchievement failed for Achievement " + achievement.APIName + "\nIs it registered in the Steam Partner site?");
                    }
                }

                // Just in case the callback isn't sent successfully anyways. We use a flag to use only one.
                if (!_didUseCallback)
                {
                    _didUseCallback = true;
                    if (_callback != null)
                    {
                        _callback();
                    }
                }
            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        if ((ulong)_steamGameID == pCallback.m_nGameID)
        {
            if (pCallback.m_eResult == EResult.k_EResultOK)
            {
                Debug.Log("StoreStats - success");
            }
            else if (pCallback.m_eResult == EResult.k_EResultInvalidParam)
            {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                Debug.LogWarning("StoreStats - some failed to validate");
                // Fake up a callback here so that we re-load the values.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                // Marked OK with this app's ID so it passes OnUserStatsReceived's checks. The
                // Initialize callback is not repeated because _didUseCallback is already set.
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)_steamGameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.LogError("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        if ((ulong)_steamGameID == pCallback.m_nGameID)
        {
            // Steam reports a zero max for a real unlock and a nonzero max for a progress notice
            // such as IndicateAchievementProgress sends.
            if (pCallback.m_nMaxProgress == 0)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }

    /// <summary>
    /// Linear search by exact API name. It logs and returns null when the name is absent.
    /// </summary>
    private AchievementRuntimeData GetAchievementByAPIName(string apiName)
    {
        for (int i = 0; i < Achievements.Count; i++)
        {
            var rd = Achievements[i];
            if (rd.APIName == apiName)
            {
                return rd;
            }
        }

        Debug.LogError("Steam Achievement \"" + apiName + "\" not found!");
        return null;
    }

    /// <summary>
    /// Reset all stats and achievements for the player.
    /// </summary>
    public void ResetAllStats(bool includeAchievements = true)
    {
        // Resetting changes Steam's state, so stats are requested again. The response refreshes
        // IsAchieved through OnUserStatsReceived.
        SteamUserStats.ResetAllStats(includeAchievements);
        SteamUserStats.RequestCurrentStats();
    }

    /// <summary>
    /// Skipped entirely without Steam. Otherwise the local entry is marked first, then the
    /// achievement is set in Steam, and the upload happens later in Update.
    /// </summary>
    public override void UnlockAchievement(string achievementAPIName)
    {
        if (!IsInitialized)
        {
            // If steam is not initialized, we skip the unlock
            return;
        }

        // Mark the runtime achievement as achieved
        var ad = GetAchievementByAPIName(achievementAPIName);
        if (ad != null)
        {
            ad.IsAchieved = true;
        }
        // On failure the local entry stays marked as achieved, but nothing is flagged for upload.
        if (!SteamUserStats.SetAchievement(achievementAPIName))
        {
            Debug.LogError("SteamUserStats.SetAchievement failed for Achievement: " + achievementAPIName + "\nIs it registered in the Steam Partner site?");
            return;
        }
        _shouldStoreStats = true;
    }

    public override bool IsAchievementUnlocked(string achievementAPIName)
    {
        if (!IsInitialized)
        {
            return true; // always return unlocked for debug purposes
        }

        for (int i = 0; i < Achievements.Count; i++)
        {
            var rd = Achievements[i];
            if (rd.APIName == achievementAPIName)
            {
                return rd.IsAchieved;
            }
        }

        // A name not in the runtime list reads as locked.
        return false;
    }

    /// <summary>
    /// Delegates with includeAchievements left at true, so stats and achievements are both cleared.
    /// </summary>
    public override void ResetAllAchievements()
    {
        ResetAllStats();
    }
}
