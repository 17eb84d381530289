/*
 * Collects one player's run counters in ValueMap and, in EntityStatisticsMap, per-entity counters
 * keyed by entity ID. StartTracking subscribes private listeners to the player's session events
 * and StopTracking removes the same ones, while RunStatistics forwards damage and kill reports to
 * the public Report and Listener methods. Serialize nests each entity record as its own XML
 * string, Deserialze rebuilds the map from those strings, and Union adds another player's counters
 * into this one.
 */
using System.Collections.Generic;
using System;

public class PlayerStatistics
{
    /// <summary>
    /// Not serialized, setup only for trackings
    /// </summary>
    [System.NonSerialized]
    public PlayerData PlayerData;

    public int PlayerID;
    
    public float[] ValueMap;
    /// <summary>
    /// Set only by PlayerDeathListener; Union leaves it unchanged.
    /// </summary>
    public string KilledByEntity = string.Empty;

    public Dictionary<string, EntityStatistics> EntityStatisticsMap = new Dictionary<string, EntityStatistics>();

    /// <summary>
    /// Leaves PlayerData null, so an instance made this way cannot call StartTracking or
    /// StopTracking.
    /// </summary>
    public PlayerStatistics(int playerID)
    {
        PlayerID = playerID;
        ValueMap = new float[Enum.GetValues(typeof(PlayerRunStatisticType)).Length];
    }

    public PlayerStatistics(PlayerData playerData) : this(playerData.PlayerID)
    {
        PlayerData = playerData;
    }

    static public PlayerStatistics Deserialze(string serialized)
    {
        var tempPlayerStruct = XMLUtility.StructFromXML<PlayerStatisticsSave>(serialized);
        PlayerStatistics newstats = new PlayerStatistics(tempPlayerStruct.ID);
        newstats.ValueMap = tempPlayerStruct.ValueMap;
        newstats.KilledByEntity = tempPlayerStruct.KilledByID;

        // Records with the same entity ID are merged with Union, so a duplicate ID never reaches
        // Add, which would throw.
        for (int i = 0; i < tempPlayerStruct.EntityStatsMap.Count; i++)
        {
            var entityStats = EntityStatistics.Deserialze(tempPlayerStruct.EntityStatsMap[i]);
            if(newstats.EntityStatisticsMap.ContainsKey(entityStats.EntityID))
                newstats.EntityStatisticsMap[entityStats.EntityID].Union(entityStats);
            else
                newstats.EntityStatisticsMap.Add(entityStats.EntityID, entityStats);
        }

        return newstats;
    }

    public string Serialize()
    {
        var tempsaveStruct = new PlayerStatisticsSave()
        {
            KilledByID = KilledByEntity,
            ID = PlayerID,
            ValueMap = ValueMap,
            EntityStatsMap = new List<string>()
        };

        foreach(var pair in EntityStatisticsMap)
        {
            // Records created by the listeners or by Union keep an empty EntityID, so the key is
            // copied in here; Deserialze then keys each record by that ID.
            pair.Value.EntityID = pair.Key;
            tempsaveStruct.EntityStatsMap.Add(pair.Value.Serialize());
        }

        return XMLUtility.ToXML(tempsaveStruct);
    }

    [System.Serializable]
    public struct PlayerStatisticsSave
    {
        public string KilledByID;
        public int ID;
        public float[] ValueMap;
        /// <summary>
        /// XML friendly dictionary
        /// </summary>
        public List<string> EntityStatsMap;
    }

    public void Union(PlayerStatistics other)
    {
        if (this.ValueMap.Length < other.ValueMap.Length)
            System.Array.Resize(ref this.ValueMap, other.ValueMap.Length);
        for (int i = 0; i < other.ValueMap.Length; i++)
        {
            this.ValueMap[i] += other.ValueMap[i];
        }

        // A missing key gets a fresh zeroed record that is then added to, so records from other
        // are never stored in this map directly.
        foreach (var pair in other.EntityStatisticsMap)
        {
            EntityStatistics statistics = null;
            if(!this.EntityStatisticsMap.ContainsKey(pair.Key))
            {
                statistics = new EntityStatistics();
                EntityStatisticsMap.Add(pair.Key, statistics);
            }
            else
            {
                statistics = EntityStatisticsMap[pair.Key];
            }

            statistics.Union(pair.Value);
        }
    }
    
    /// <summary>
    /// Register eary listener, call this before game start, possibly by statistics controler
    /// It will listen to events untill stopped
    /// </summary>
    public void StartTracking()
    {
        // Needs PlayerData and its session interface; each listener stays attached until
        // StopTracking removes the same delegate.
        PlayerData.SessionData.Interface.ActiveAbilityController.OnActiveAbilityApplied.AddListener(ActiveAbilityListener);
        PlayerData.SessionData.Interface.EntityMovement.OnEntityBoost.AddListener(BoostListener);
        PlayerData.SessionData.Interface.PlayerEntity.OnHealthChanged.AddListener(HealthChangeListener);
        PlayerReferenceManager.Instance.OnPlayerEntityRevived.AddListener(RevivalListener);
        PlayerData.SessionData.Interface.OnPlayerDown.AddListener(PlayerDownListener);
    }

    public void PlayerDeathListener(IDamageCarrier carrier)
    {
        if (carrier == null)
        {
            UnityEngine.Debug.LogError("Carrier is null - TEMP FIX dok jura ne popravi 2");
            KilledByEntity = "MissingOwner";
            return;
        }

        if (carrier.Owner == null)
        {
            UnityEngine.Debug.LogError("Carrier.Owner is null - TEMP FIX dok jura ne popravi - moguće boss beam");
            KilledByEntity = "MissingOwner";
            return;
        }

        TargetInterface ti = carrier.Owner;
        EntityData ed = (ti.AsEntityInterface != null) ? ti.AsEntityInterface.DefaultEntityData : null;
        // An owner that is not an entity gives "MissingOwner", an entity with no DefaultEntityData
        // gives "Environment", and otherwise the entity data's ID is used.
        KilledByEntity = (ti.AsEntityInterface == null) ? "MissingOwner" : (ed == null) ? "Environment" : ed.ID;
    }

    public void PlayerKillListener(IDamageReceiver reciever)
    {
        TargetInterface ti = reciever.Owner;
        if (ti != null && ti.AsEntityInterface != null)
        {
            string targetEntityID = ti.AsEntityInterface.DefaultEntityData.ID;
            if (targetEntityID != null)
            {
                if (!EntityStatisticsMap.ContainsKey(targetEntityID))
                    EntityStatisticsMap.Add(targetEntityID, new EntityStatistics());

                // Index 0 of the target's record counts kills. The record is created zeroed on the
                // first kill of that ID, and nothing is counted when the owner is null, is not an
                // entity, or has a null ID.
                EntityStatisticsMap[targetEntityID].ValueMap[0] += 1;
            }
        }
    }

    /// <summary>
    /// Sums one counter over all entity records and returns 0 when the map is empty.
    /// </summary>
    public float GetEntityStatsSum(PerEntityStatisticType perEntityStatistic)
    {
        float toReturn = 0f;
        foreach (var pair in EntityStatisticsMap)
        {
            toReturn += pair.Value.ValueMap[(int)perEntityStatistic];
        }

        return toReturn;
    }
    

    /// <summary>
    /// Unregister listeners and add distance travelled.
    /// </summary>
    public void StopTracking()
    {
        PlayerData.SessionData.Interface.ActiveAbilityController.OnActiveAbilityApplied.RemoveListener(ActiveAbilityListener);
        PlayerData.SessionData.Interface.EntityMovement.OnEntityBoost.RemoveListener(BoostListener);
        PlayerData.SessionData.Interface.PlayerEntity.OnHealthChanged.RemoveListener(HealthChangeListener);
        PlayerReferenceManager.Instance.OnPlayerEntityRevived.RemoveListener(RevivalListener);
        PlayerData.SessionData.Interface.OnPlayerDown.RemoveListener(PlayerDownListener);

        // Each call adds the DistanceTravelled value read at that moment to index 0.
        ValueMap[0] += PlayerData.SessionData.Interface.MovementBase.DistanceTravelled;
    }

    void ActiveAbilityListener(AbstractActiveAbility aaa)
    {
        ValueMap[2] += 1;
    }

    void BoostListener()
    {
        ValueMap[1] += 1;
    }

    void HealthChangeListener(StatSystem.DestroyableStatEntity dse, float oldValue, float newValue)
    {
        // Gains go to index 6 and losses to index 4. For example, 80 to 100 adds 20 to index 6,
        // 100 to 70 adds 30 to index 4, and no change adds 0 to index 4.
        if(newValue > oldValue)
        {
            ValueMap[6] += newValue - oldValue; // HeathUp
        }
        else
        {
            ValueMap[4] += oldValue - newValue; // HelthDown
        }
    }

    void RevivalListener(List<PlayerData> reviving, PlayerData revived)
    {
        // In one call the same player can count both as a reviver at index 7 and as the revived
        // player at index 8.
        if (reviving.Contains(PlayerData))
            ValueMap[7] += 1;
        if (revived == PlayerData)
            ValueMap[8] += 1;
    }

    void PlayerDownListener(PlayerInterface playerInterface)
    {
        ValueMap[3] += 1;
    }

    public void ReportDamageDealt(IDamageReceiver reciever, float damageDone)
    {
        // Adds the negated amount, so a damageDone of -25 adds 25 here and to index 1 of the
        // target's record. This player total counts even when the target has no entity ID.
        ValueMap[5] += -damageDone;

        TargetInterface ti = reciever.Owner;
        if (ti != null && ti.AsEntityInterface != null)
        {
            string targetEntityID = ti.AsEntityInterface.DefaultEntityData.ID;
            if (targetEntityID != null)
            {
                if (!EntityStatisticsMap.ContainsKey(targetEntityID))
                    EntityStatisticsMap.Add(targetEntityID, new EntityStatistics());

                EntityStatisticsMap[targetEntityID].ValueMap[1] += -damageDone;
            }
        }
    }

    public void ReportDamageRecieved(IDamageCarrier carrier, float damageDone)
    {
        TargetInterface ti = carrier.Owner;
        if (ti != null && ti.AsEntityInterface != null)
        {
            EntityData ed = ti.AsEntityInterface.DefaultEntityData;
            // When DefaultEntityData is missing, the damage is filed under "Environment"; index 2
            // of the source's record accumulates the negated amount.
            string sourceEntityID = (ed == null) ? "Environment" : ed.ID;

            if (sourceEntityID != null)
            {
                if (!EntityStatisticsMap.ContainsKey(sourceEntityID))
                    EntityStatisticsMap.Add(sourceEntityID, new EntityStatistics());

                EntityStatisticsMap[sourceEntityID].ValueMap[2] += -damageDone;
            }
        }
    }
}
