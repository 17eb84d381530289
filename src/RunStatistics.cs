/*
 * Gathers run-wide counters, a list of per-player PlayerStatistics, and a count of how often each
 * entity ID was first seen visible. StartTracking subscribes to shared key, credit and spawn
 * events and to the visibility of spawned targets, and starts each player's tracking. StopTracking
 * with isEnding false keeps the shared subscriptions, so ResumeTracking can skip adding them
 * again. Damage and kill reports go to the player who owns the carrier or the receiver, and Union
 * merges other runs by PlayerID.
 */
using Utilities;
using System.Collections.Generic;
using System;

public class RunStatistics
{
    public float[] ValueMap;
    public List<PlayerStatistics> PerPlayerStatistics = new List<PlayerStatistics>();

    public Dictionary<string, int> EntitySeenCount = new Dictionary<string, int>();

    public RunStatistics()
    {
        ValueMap = new float[Enum.GetValues(typeof(RunStatisticType)).Length];
        // Creates one record per active player, each bound to its PlayerData so that it can track.
        PlayerReferenceManager.Instance.ForeachActivePlayer((pdata) =>
        {
            var tempstat = new PlayerStatistics(pdata);
            PerPlayerStatistics.Add(tempstat);
        });
    }

    static public RunStatistics Deserialize(string serialized)
    {
        // The constructor fills the player list from the active players, so it needs
        // PlayerReferenceManager; the list is cleared below before the saved players are loaded.
        RunStatistics runStats = new RunStatistics();
        var runStatSave = XMLUtility.StructFromXML<RunStatisticsSave>(serialized);
        runStats.EntitySeenCount = runStatSave.SeenCountMap.ToDictionary();
        runStats.ValueMap = runStatSave.ValueMap;

        runStats.PerPlayerStatistics.Clear();
        for (int i = 0; i < runStatSave.PlayerStats.Count; i++)
        {
            runStats.PerPlayerStatistics.Add(PlayerStatistics.Deserialze(runStatSave.PlayerStats[i]));
        }

        return runStats;
    }

    public string Serialize()
    {
        var toSave = new RunStatisticsSave()
        {
            ValueMap = ValueMap,
            SeenCountMap = EntitySeenCount.ToArray(),
            PlayerStats = new List<string>()
        };

        for (int i = 0; i < PerPlayerStatistics.Count; i++)
        {
            toSave.PlayerStats.Add(PerPlayerStatistics[i].Serialize());
        }

        return XMLUtility.ToXML(toSave);
    }

    public bool IsTracking { get; private set; }

    [System.Serializable]
    public struct RunStatisticsSave
    {
        public float[] ValueMap;
        public DictionaryExtension.SerializableKeyValuePair<string, int>[] SeenCountMap;

        public List<string> PlayerStats;
    }

    public void Union(RunStatistics other)
    {
        if (this.ValueMap.Length < other.ValueMap.Length)
            System.Array.Resize(ref this.ValueMap, other.ValueMap.Length);
        for (int i = 0; i < other.ValueMap.Length; i++)
        {
            this.ValueMap[i] += other.ValueMap[i];
        }

        foreach (var ps in other.PerPlayerStatistics)
        {
            // Players are matched by PlayerID; one missing here is added without PlayerData, so it
            // can be merged and saved but not tracked.
            var local = this.PerPlayerStatistics.Find((p) => { return ps.PlayerID == p.PlayerID; });
            if (local == null)
            {
                local = new PlayerStatistics(ps.PlayerID);
                this.PerPlayerStatistics.Add(local);
            }
            local.Union(ps);
        }
    }

    /// <summary>
    /// Scans the list in order and returns null when no record has that ID.
    /// </summary>
    public PlayerStatistics GetPlayerStatistics(int playerID)
    {
        for (int i = 0; i < PerPlayerStatistics.Count; i++)
        {
            if (PerPlayerStatistics[i].PlayerID == playerID)
                return PerPlayerStatistics[i];
        }

        return null;
    }

    float _startTime;
    int _lastKeyCount;
    /// <summary>
    /// Register early listener on game entering statetracking state.
    /// </summary>
    public void StartTracking(bool resumeTracking = false)
    {
        // On resume the shared listeners are still attached from StopTracking(false), so adding
        // them again would count each event twice.
        if (!resumeTracking)
        {
            PlayerReferenceManager.Instance.SharedPlayerKeyManager.OnCurrentGalaxyPortalKeyCountChange.AddListener(OnKeyCountChanged);
            PlayerReferenceManager.Instance.SharedPlayerCreditsManager.OnCreditsChanged.AddListener(OnCreditsChanged);
            TargetInterface.OnTargetInterfaceSpawned.AddListener(OnTargetSpawned);
        }

        IsTracking = true;
        // The start time and the key-count baseline reset on every start or resume, so paused time
        // is not counted and key gains are measured from the current count.
        _startTime = UnityEngine.Time.realtimeSinceStartup;
        _lastKeyCount = PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount;
        
        // Targets that spawn later are hooked by OnTargetSpawned.
        foreach (var ti in TargetInterface.SpawnedInterfaces)
        {
            if (ti.AsEntityInterface != null)
            {
                ti.AsEntityInterface.OnVisibilityChanged.AddListener(OnTargetVisibilityChanged);
            }
            else
            {
                UnityEngine.Debug.LogError("SpawnedInterfaces - has null or nonentity? " + ti, ti);
            }
        }

        for (int i = 0; i < PerPlayerStatistics.Count; i++)
        {
            // StopTracking always removes the player listeners, so they are added again on every
            // start.
            PerPlayerStatistics[i].StartTracking();
        }
    }

    public void ResumeTracking()
    {
        StartTracking(true);
    }

    void OnTargetSpawned(TargetInterface ti)
    {
        if(ti.AsEntityInterface != null)
        {
            ti.AsEntityInterface.OnVisibilityChanged.AddListener(OnTargetVisibilityChanged);
        }
        else
        {
            UnityEngine.Debug.LogError("Run Statistcs - SpawnedInterfaces - has null");
        }
    }

    void OnTargetVisibilityChanged(EntityInterface ei, bool value)
    {
        if(value)
        {
            // The listener removes itself the first time the entity becomes visible, so each
            // subscribed entity adds 1 to its ID's count at most once per subscription.
            ei.AsEntityInterface.OnVisibilityChanged.RemoveListener(OnTargetVisibilityChanged);
            string targetName = ei.AsEntityInterface.DefaultEntityData.ID;
            if (targetName != null)
            {
                if (!EntitySeenCount.ContainsKey(targetName))
                    EntitySeenCount.Add(targetName, 1);
                else
                    EntitySeenCount[targetName] += 1;
            }
        }
    }

    /// <summary>
    /// Unregister listeners and add tracked time.
    /// </summary>
    /// <param name="isEnding">If the run is not ending but it's pauseed so we don't unscubscribe.</param>
    public void StopTracking(bool isEnding)
    {
        if (isEnding)
        {
            PlayerReferenceManager.Instance.SharedPlayerKeyManager.OnCurrentGalaxyPortalKeyCountChange.RemoveListener(OnKeyCountChanged);
            PlayerReferenceManager.Instance.SharedPlayerCreditsManager.OnCreditsChanged.RemoveListener(OnCreditsChanged);
            TargetInterface.OnTargetInterfaceSpawned.RemoveListener(OnTargetSpawned);
        }

        IsTracking = false;
        // Adds elapsed real seconds; a start at 10.0 and a stop at 70.5 add 60.5 to index 0.
        ValueMap[0] += UnityEngine.Time.realtimeSinceStartup - _startTime;

        for (int i = 0; i < PerPlayerStatistics.Count; i++)
        {
            PerPlayerStatistics[i].StopTracking();
        }
        foreach (var ti in TargetInterface.SpawnedInterfaces)
        {
            if (ti.AsEntityInterface != null)
            {
                ti.AsEntityInterface.OnVisibilityChanged.RemoveListener(OnTargetVisibilityChanged);
            }
            else
            {
                UnityEngine.Debug.LogError("SpawnedInterfaces - has no entity interface - " + ti, ti);
            }
        }
    }

    void OnKeyCountChanged(int oldCount, int newCount)
    {
        // Measures from _lastKeyCount instead of oldCount and counts only gains. With a baseline
        // of 3, a change to 5 adds 2; a drop to 1 adds nothing but moves the baseline, so a later
        // change to 2 adds 1.
        int delta = newCount - _lastKeyCount;
        _lastKeyCount = newCount;
        if (delta > 0)
        {
            ValueMap[1] += delta;
        }
    }

    void OnCreditsChanged(int oldValue, int newValue)
    {
        // Only increases in credits are summed into index 2; spending adds nothing.
        int delta = newValue - oldValue;
        if (delta > 0)
        {
            ValueMap[2] += delta;
        }
    }

    public void ReportDamageDealt(IDamageCarrier carrier, IDamageReceiver reciever, float damageDone)
    {
        for (int i = 0; i < PerPlayerStatistics.Count; i++)
        {
            var playerInterface = PerPlayerStatistics[i].PlayerData.SessionData.Interface;
            // Because of the else-if, a player who owns both the carrier and the receiver is
            // recorded only as dealing the damage.
            if(playerInterface == carrier.Owner)
            {
                PerPlayerStatistics[i].ReportDamageDealt(reciever, damageDone);
            }
            else if(playerInterface == reciever.Owner)
            {
                PerPlayerStatistics[i].ReportDamageRecieved(carrier, damageDone);
            }
        }
    }

    public void ReportKill(IDamageCarrier carrier, IDamageReceiver reciever)
    {
        for (int i = 0; i < PerPlayerStatistics.Count; i++)
        {
            var playerInterface = PerPlayerStatistics[i].PlayerData.SessionData.Interface;
            if (playerInterface == carrier.Owner)
            {
                // The kill goes to the carrier's owner and the death cause to the receiver's
                // owner, with the same else-if order.
                PerPlayerStatistics[i].PlayerKillListener(reciever);
            }
            else if (playerInterface == reciever.Owner)
            {
                PerPlayerStatistics[i].PlayerDeathListener(carrier);
            }
        }
    }
}
