/*
 * Picks a target for an entity from per-group threat memory, and tracks across all instances which
 * entities are engaged and their summed threat level. Each AggroGroup records targets from two
 * sources: damage dealt to its owner, through the health-change listener, and scanner results fed
 * through FromScanner. On each refresh tick the coroutine calls Select on every group, which
 * scans, decays damage memory, drops stale or dead targets, scores the rest and writes the winner
 * to a behavior-tree variable. When the manager goes from no target to a target, or back, the
 * static engaged set, threat sum and count are updated. Cache must run before OnStart, which
 * initializes the groups and starts the coroutine; OnStop reverses this.
 */
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AggroManager : MonoBehaviour, IInterfaceInitializable
{
    [System.Serializable]
    public class AggroGroup
    {
        [System.Serializable]
        public struct Filter
        {
            public bool AcceptNonEntity;
            public bool AcceptInvulnerable;
            public bool AcceptHidden;

            /// <summary>
            /// Entities that are not alive always fail. Non-entity targets are judged only by
            /// AcceptNonEntity, and hidden or invulnerable entities pass only when the matching
            /// flag allows them.
            /// </summary>
            public bool Pass(TargetInterface i)
            {
                EntityInterface ei = i.AsEntityInterface;

                if (ei == null)
                    return AcceptNonEntity;

                if (!ei.IsAlive)
                    return false;

                if (!AcceptHidden && ei.IsHidden)
                    return false;

                if (!AcceptInvulnerable && ei.IsInvulnerable)
                    return false;

                return true;
            }
        }

        public string ID;

        public string BDVariableName;

        public int[] ScannerIndices = new int[0];

        public bool AggroOnDamage = true;

        public float TimeoutBase;
        public float DamageSelfImpact;
        public float TimeImpact;
        /// <summary>
        /// Multiplied into every remembered damage total on each Select call, so with 0.9 the
        /// damage drops to about 0.35 of its value after ten calls.
        /// </summary>
        public float DamageMemoryFalloffFactor = 0.9f;

        public Filter TargetFilter;
        public bool UseFilter = true;

        /// <summary>
        /// The owner's health stat, read at Init; damage is scored as a fraction of it.
        /// </summary>
        private float _healthBase;

        public struct TargetInformation
        {
            public float DamageToMe;
            public float LastTimeSeen;
            /// <summary>
            /// The memory wipe in Select happens on the change from passing to failing, so it
            /// happens once per change. Entries created by damage start false, so they keep their
            /// damage if they fail the filter before ever passing it.
            /// </summary>
            public bool DidPassFilter;
        }

        /// <summary>
        /// TargetInformation is a struct, so every update reads a copy, changes it and writes it
        /// back.
        /// </summary>
        private Dictionary<TargetInterface, TargetInformation> _infoMap = new Dictionary<TargetInterface, TargetInformation>();

        private SharedTargetInterface m_bdVariable;
        private EntityInterface _ownerInterface;

        /// <summary>
        /// Lets Deinit remove the listener only after Init added it, and only once.
        /// </summary>
        private bool _subscribed;

        /// <summary>
        /// Must run before Select, which reads the owner's behavior tree and scanner manager.
        /// </summary>
        public void Init(EntityInterface ownerInterface)
        {
            _ownerInterface = ownerInterface;
            _healthBase = ownerInterface.DestroyableStatEntity.GetStatOfType(StatType.Health).FinalValue;
            _ownerInterface.DamageReciever.OnChangeHealthAttempt.AddListener(ChangeHealthListener);
            _subscribed = true;
        }

        public void Deinit()
        {
            _infoMap.Clear();

            if (m_bdVariable != null)
            {
                m_bdVariable.Value = null;
            }

            if (_subscribed)
            {
                _ownerInterface.DamageReciever.OnChangeHealthAttempt.RemoveListener(ChangeHealthListener);
                _subscribed = false;
            }
        }

        /// <summary>
        /// Only health decreases from a carrier with an owner count. The amount is negative for
        /// damage, so subtracting it adds: an amount of -30 raises DamageToMe by 30 and marks the
        /// attacker as seen now. An entry created here has DidPassFilter false.
        /// </summary>
        void ChangeHealthListener(IDamageReceiver reciever, IDamageCarrier carrier, float amount)
        {
            if (!AggroOnDamage) return;

            TargetInterface ti = carrier.Owner;

            if (ti != null)
            {
                if (amount < 0)
                {
                    if (_infoMap.ContainsKey(ti))
                    {
                        TargetInformation t = _infoMap[ti];
                        t.DamageToMe -= amount;
                        t.LastTimeSeen = Time.time;

                        _infoMap[ti] = t;
                    }
                    else
                    {
                        var newInfo = new TargetInformation();
                        newInfo.DamageToMe -= amount;
                        newInfo.LastTimeSeen = Time.time;

                        _infoMap.Add(ti, newInfo);
                    }
                }
            }
        }

        bool Pass(TargetInterface ti)
        {
            // With UseFilter off, every target passes.
            return !UseFilter || TargetFilter.Pass(ti);
        }

        /// <summary>
        /// Refreshes the seen time of each accepted target and leaves damage memory untouched. A
        /// target listed twice just refreshes the same entry.
        /// </summary>
        public void FromScanner(List<TargetInterface> possibleTargets)
        {
            for (int i = 0; i < possibleTargets.Count; i++)
            {
                if (possibleTargets[i] == null)
                    continue;

                if (!Pass(possibleTargets[i]))
                    continue;

                // This matters when UseFilter is off, because otherwise only the filter rejects
                // dead entities.
                bool isLiveEntity = possibleTargets[i].AsEntityInterface == null || possibleTargets[i].AsEntityInterface.IsAlive;

                if (isLiveEntity)
                {
                    if (_infoMap.ContainsKey(possibleTargets[i]))
                    {
                        TargetInformation t = _infoMap[possibleTargets[i]];
                        t.LastTimeSeen = Time.time;

                        _infoMap[possibleTargets[i]] = t;
                    }
                    else
                    {
                        var newInfo = new TargetInformation();
                        newInfo.LastTimeSeen = Time.time;
                        newInfo.DidPassFilter = true;
                        _infoMap.Add(possibleTargets[i], newInfo);
                    }
                }
            }
        }

        public TargetInterface Select()
        {
            // The variable is looked up once and cached. With no name, or with a variable of
            // another type, Select returns null without scanning or scoring.
            if (m_bdVariable == null)
            {
                if (BDVariableName == null)
                    return null;

                m_bdVariable = _ownerInterface.BehaviorTree.GetVariable(BDVariableName) as SharedTargetInterface;

                if (m_bdVariable == null)
                    return null;
            }

            List<TargetInterface> possibleTargets = _ownerInterface.ScannerManager.Scan(ScannerIndices);

            FromScanner(possibleTargets);

            // Keys are copied because entries are rewritten and removed inside the loop, which is
            // not allowed while enumerating the dictionary.
            List<TargetInterface> keys = new List<TargetInterface>(_infoMap.Keys);

            // A score must be strictly above zero to win, so a target with no damage and no time
            // term is never chosen.
            float bestValue = 0f;
            int bestIndex = -1;

            for (int i = 0; i < keys.Count; i++)
            {
                float timeImpact = TimeImpact;
                TargetInformation info = _infoMap[keys[i]];

                info.DamageToMe *= DamageMemoryFalloffFactor;

                // When a target fails the filter right after passing it, its damage is zeroed and
                // LastTimeSeen is set to -1. This switches off its time term and its timeout below
                // until a scanner or new damage sees it again.
                if (!TargetFilter.Pass(keys[i]))
                {
                    if (info.DidPassFilter)
                    {
                        info.DamageToMe *= 0f;
                        info.LastTimeSeen = -1f;
                    }
                    info.DidPassFilter = false;
                }
                else
                {
                    info.DidPassFilter = true;
                }

                _infoMap[keys[i]] = info;

                float dt = Time.time - info.LastTimeSeen;
                
                if (info.LastTimeSeen < 0)
                {
                    timeImpact = 0f;
                }
                
                bool isLiveEntity = keys[i].AsEntityInterface == null || keys[i].AsEntityInterface.IsAlive;

                // Dead entities are always dropped. A live one times out only when its time term
                // is active, TimeoutBase is not negative and it has gone unseen for longer than
                // TimeoutBase seconds.
                if (!isLiveEntity || (timeImpact > 0f && TimeoutBase >= 0 && dt > TimeoutBase))
                {
                    _infoMap.Remove(keys[i]);
                }
                else
                {
                    // Score = clamp01(damage / base health) * DamageSelfImpact + clamp01(1 -
                    // unseen / TimeoutBase) * TimeImpact. For example, base health 100, damage 45,
                    // DamageSelfImpact 2, 2 s unseen, TimeoutBase 5 and TimeImpact 1 give 0.45*2 +
                    // 0.6*1 = 1.5.
                    dt /= TimeoutBase;
                    dt = Mathf.Clamp01(1f - dt);

                    float dTotal = info.DamageToMe / _healthBase;
                    dTotal = Mathf.Clamp01(dTotal) * DamageSelfImpact;

                    if (timeImpact > 0 && TimeoutBase > 0f)
                        dTotal += dt * timeImpact;

                    // On a tie, the earlier key is kept.
                    if (dTotal > bestValue)
                    {
                        bestValue = dTotal;
                        bestIndex = i;
                    }
                }
            }

            if (bestIndex >= 0)
            {
                TargetInterface i = keys[bestIndex];

                // With no winner, the variable is cleared instead.
                m_bdVariable.Value = i;

                return i;
            }

            m_bdVariable.Value = null;
            return null;
        }
    }

    public List<AggroGroup> AggroGroups = new List<AggroGroup>();

    /// <summary>
    /// Shared by all managers: the set of managers that currently hold a target. Its count and the
    /// owners' threat levels feed the static totals below.
    /// </summary>
    static public HashSet<AggroManager> EngagedAggroManagers = new HashSet<AggroManager>();
    /// <summary>
    /// Raised with the old and new threat level whenever the total actually changes.
    /// </summary>
    static public SafeEvent<float, float> OnEngagedThreatLevelChanged = new SafeEvent<float, float>();

    static protected float _engagedThreatLevel = 0f;
    static protected int _engagedEntitiesCount = 0;

    EntityInterface _ownerInterface;
    public EntityInterface OwnerInterface {  get { return _ownerInterface; } }

    /// <summary>
    /// When set, this manager joins and leaves the engaged set without adding its owner's threat
    /// level to the total.
    /// </summary>
    [Header("CAREFUL!")]
    public bool OverrideDoNotChangeThreatLevel;

    bool _isRunning;
    bool _started;
    Coroutine _refreshRoutine;
    /// <summary>
    /// Read once when the coroutine starts, so a change applies only after the next restart.
    /// </summary>
    public float RefreshPeriod = 0.2f;

	public void OnSetup()
	{
	}

	public void OnReset()
	{
	}

    /// <summary>
    /// Stores the owner, which OnStart passes to every group, so this must run first. An owner that
    /// is not an EntityInterface is stored as null.
    /// </summary>
    public void Cache(TargetInterface ownerInterface)
    {
        _ownerInterface = ownerInterface as EntityInterface;
    }

    /// <summary>
    /// Shifts the total without touching the engaged set or the count. Callers undo their own
    /// offsets, as AggroThreatEffect does.
    /// </summary>
    public static void CustomOffsetEngagedThreatLevel(float value)
    {
        EngagedThreatLevel += value;
    }

    public static float EngagedThreatLevel
    {
        get
        {
            return _engagedThreatLevel;
        }
        protected set
        {
            if (value != _engagedThreatLevel)
            {
                float oldValue = _engagedThreatLevel;
                _engagedThreatLevel = value;

                OnEngagedThreatLevelChanged.Invoke(oldValue, _engagedThreatLevel);
            }
        }
    }

    public static int EngagedEntitiesCount
    {
        get
        {
            return _engagedEntitiesCount; 
        }

        protected set
        {
            _engagedEntitiesCount = value;
        }
    }

    /// <summary>
    /// Restarts every engaged manager whose last target is the given one, which clears its memory
    /// and engagement. Matches are collected first because OnStop removes the manager from
    /// EngagedAggroManagers, and changing a HashSet while enumerating it throws.
    /// </summary>
    public static void DisengageAllAggro(TargetInterface targetInterface)
    {
        List<AggroManager> aggroList = new List<AggroManager>();

        foreach (var aggro in EngagedAggroManagers)
        {
            if (aggro.LastTarget == targetInterface)
                aggroList.Add(aggro);
        }

        for (int i = 0; i < aggroList.Count; i++)
        {
            aggroList[i].OnStop();
            aggroList[i].OnStart();
        }
    }

    [HideInInspector]
    public TargetInterface LastTarget { get; protected set; }

    /// <summary>
    /// Feeds targets found elsewhere to every group, refreshing their seen times without running
    /// selection.
    /// </summary>
    public void TryAggro(List<TargetInterface> list)
    {
        for (int i = 0; i < AggroGroups.Count; i++)
        {
            AggroGroups[i].FromScanner(list);
        }
    }

    IEnumerator RefreshRoutine()
    {
        var waitForTimeRoutine = new WaitForSeconds(RefreshPeriod);

        while (true)
        {
            yield return waitForTimeRoutine;

            TargetInterface foundTarget = null;

            // Every group runs Select and updates its own variable, but foundTarget ends up
            // holding the last group's result.
            for (int i = 0; i < AggroGroups.Count; i++)
            {
                foundTarget = AggroGroups[i].Select();
            }

            // Only a change from no target to a target, or back, alters engagement; switching
            // between two targets only updates LastTarget. The results of the set's Add and Remove
            // keep a threat level from being counted twice.
            if (foundTarget != LastTarget)
            {
                if (LastTarget == null)
                {
                    if (EngagedAggroManagers.Add(this))
                    {
                        if (!OverrideDoNotChangeThreatLevel)
                        {
                            EngagedThreatLevel += OwnerInterface.DefaultEntityData.ThreatLevel;
                        }
                    }
                }
                else if (foundTarget == null)
                {
                    if (EngagedAggroManagers.Remove(this))
                    {
                        if (!OverrideDoNotChangeThreatLevel)
                        {
                            EngagedThreatLevel -= OwnerInterface.DefaultEntityData.ThreatLevel;
                        }
                    }
                }

                EngagedEntitiesCount = EngagedAggroManagers.Count;
                LastTarget = foundTarget;
            }
        }
    }

    /// <summary>
    /// Also takes this manager out of the engaged totals directly, so stopping while engaged does
    /// not leave its threat level in the sum.
    /// </summary>
    public void OnStop()
    {
        _started = false;

        if (_refreshRoutine != null)
        {
            StopCoroutine(_refreshRoutine);
            _isRunning = false;
        }

        for (int i = 0; i < AggroGroups.Count; i++)
        {
            AggroGroups[i].Deinit();
        }

        if (EngagedAggroManagers.Remove(this))
        {
            if (!OverrideDoNotChangeThreatLevel)
            {
                EngagedThreatLevel -= OwnerInterface.DefaultEntityData.ThreatLevel;
            }

            EngagedEntitiesCount = EngagedAggroManagers.Count;
        }

        LastTarget = null;
    }

    public void OnStart()
    {
        for (int i = 0; i < AggroGroups.Count; i++)
        {
            AggroGroups[i].Init(_ownerInterface);
        }

        _started = true;

        // Coroutines cannot start on an inactive object; in that case Update starts the routine
        // once the object is active.
        if (gameObject.activeInHierarchy)
        {
            _refreshRoutine = StartCoroutine(RefreshRoutine());
            _isRunning = true;
        }
    }

    private void Update()
    {
        if (_started && !_isRunning)
        {
            _refreshRoutine = StartCoroutine(RefreshRoutine());
            _isRunning = true;
        }
    }
}
