/*
 * Holds an entity's stats, indexes them by stat type, relays their change events and runs buffs
 * against them. Initialize, called from Awake, builds StatMappedList from the consumable and
 * non-consumable lists and subscribes to each mapped stat's events. AddBuff checks a buff against
 * the kind of stat it targets, scales its value, then either applies it at once or records it as a
 * ticking buff. LateUpdate ticks those buffs each frame, applying tick-over-time amounts and
 * removing buffs whose duration has ended. Removing a hold-over-time buff takes its offset back
 * off the stat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StatSystem
{
    /// <summary>
    /// Base Entity for all players/enemies which has stats.
    /// </summary>
    public class StatEntity : PoolSpawnedMonoBehaviour
    {
        /// <summary>
        /// Entities start with a Health consumable stat unless the serialized list says otherwise.
        /// </summary>
        public List<ConsumableStat> ConsumableStats = new List<ConsumableStat>()
        {
            new ConsumableStat()
            {
                StatType = StatType.Health,
            },
        };

        public List<NonConsumableStat> NonConsumableStats = new List<NonConsumableStat>();

        /// <summary>
        /// Array indexed by (int)StatType, with one entry per enum member and null for stat types
        /// this entity lacks. It is rebuilt at runtime rather than serialized.
        /// </summary>
        [NonSerialized]
        public NonConsumableStat[] StatMappedList;

        public List<TickingBuffData> TickingBuffs = new List<TickingBuffData>();
        /// <summary>
        /// Kept equal to TickingBuffs.Count by AddBuff and RemoveBuff. The tick and removal loops
        /// use it as their bound.
        /// </summary>
        public int TickingBuffsCount = 0;

        public SafeEvent<Buff, float> OnBuffInstantApplied = new SafeEvent<Buff, float>();
        public SafeEvent<Buff, float> OnBuffHoldOverTimeApplied = new SafeEvent<Buff, float>();
        public SafeEvent<Buff, float> OnBuffAdded = new SafeEvent<Buff, float>();
        public SafeEvent<Buff, float> OnBuffRemoved = new SafeEvent<Buff, float>();

        public enum AddBuffCause
        {
            Unknown,
            Bullet,
            ActiveAbility,
            PassiveAbility,
            InternalCooldown,
            GameplaySettings,
            EnvironmentTrigger,
            Revival,
            BDTreeAction,
            BuffEffect,
            Pickup,
        }

        public enum RemoveBuffCause
        {
            Unknown,
            Ticking,
        }

        public SafeEvent OnAnyStatChanged = new SafeEvent();
        /// <summary>
        /// Per-type change events, created only when a listener subscribes through
        /// SubscribeOnSpecificStatChange.
        /// </summary>
        public Dictionary<StatType, SafeEvent<NonConsumableStat, float, float>> OnSpecificStatChanged = new Dictionary<StatType, SafeEvent<NonConsumableStat, float, float>>(StatTypeComparer.Comparer);

        /// <summary>
        /// Reads StatMappedList directly, so Initialize or GetStatOfType must already have built
        /// the array.
        /// </summary>
        public bool HasStatType(StatType statType)
        {
            return StatMappedList[(int)statType] != null;
        }

        /// <summary>
        /// Returns null outside play mode. Otherwise it builds the index on first use and returns
        /// null for a stat type the entity lacks.
        /// </summary>
        public NonConsumableStat GetStatOfType(StatType statType)
        {
            if (!Application.isPlaying)
            {
                Debug.LogError("Application is not playing!");
                return null;
            }

            if (StatMappedList == null)
            {
                CreateStatMappedList();
            }
            return StatMappedList[(int)statType];
        }

        private bool _initialized;

        public bool Initialized => _initialized;

        /// <summary>
        /// Forces the StatEntity to set its stats.
        /// </summary>
        public void ForceInitialize()
        {
            if (_initialized)
                return;

            Initialize();
        }

        protected virtual void Initialize()
        {
            _initialized = true;
            CreateStatMappedList();
            SubscribeToEvents();
        }

        void CreateStatMappedList()
        {
            // Indexing by (int)StatType requires every StatType value to be below the count of its
            // members. A type listed twice keeps the later stat in the index, and a non-consumable
            // entry overrides a consumable one of the same type. Every listed stat is still
            // initialized.
            int listLength = Enum.GetValues(typeof(StatType)).Length;
            StatMappedList = new NonConsumableStat[listLength];

            for (int i = 0; i < ConsumableStats.Count; i++)
            {
                StatMappedList[(int)ConsumableStats[i].StatType] = ConsumableStats[i];
                ConsumableStats[i].Initialize();
            }

            for (int i = 0; i < NonConsumableStats.Count; i++)
            {
                StatMappedList[(int)NonConsumableStats[i].StatType] = NonConsumableStats[i];
                NonConsumableStats[i].Initialize();
            }
        }

        private void SubscribeToEvents()
        {
            for (int i = 0; i < StatMappedList.Length; i++)
            {
                var stat = StatMappedList[i];

                if (stat == null)
                    continue;

                // Base, final and, for consumables, current value changes all feed the same relay.
                stat.OnBaseValueChanged.AddListener(OnAnyStatChangedInvoke);
                stat.OnFinalValueChanged.AddListener(OnAnyStatChangedInvoke);

                if (stat is ConsumableStat cons)
                {
                    cons.OnCurrentValueChanged.AddListener(OnAnyStatChangedInvoke);
                }
            }
        }

        /// <summary>
        /// Raises the general event first, then the event for this stat type when one has been
        /// created.
        /// </summary>
        private void OnAnyStatChangedInvoke(NonConsumableStat stat, float oldValue, float newValue)
        {
            OnAnyStatChanged.Invoke();

            if (OnSpecificStatChanged.ContainsKey(stat.StatType))
            {
                OnSpecificStatChanged[stat.StatType].Invoke(stat, oldValue, newValue);
            }
        }

        public void SubscribeOnSpecificStatChange(StatType statType, Action<NonConsumableStat, float, float> action)
        {
            if (!OnSpecificStatChanged.ContainsKey(statType))
            {
                OnSpecificStatChanged.Add(statType, new SafeEvent<NonConsumableStat, float, float>());
            }

            OnSpecificStatChanged[statType].AddListener(action);
        }

        public void UnsubscribeOnSpecificStatChange(StatType statType, Action<NonConsumableStat, float, float> action)
        {
            if (OnSpecificStatChanged.ContainsKey(statType))
            {
                OnSpecificStatChanged[statType].RemoveListener(action);
            }
        }

        protected virtual void Awake()
        {
            ForceInitialize();
        }

        /// <summary>
        /// Buffs tick in LateUpdate, after all Update calls of the frame.
        /// </summary>
        protected virtual void LateUpdate()
        {
            TickBuffs(Time.deltaTime);
        }

        void TickBuffs(float deltaTime)
        {
            if (TickingBuffsCount > 0)
            {
                // Walks backwards so that a buff removed at index i does not shift the buffs still
                // to be visited.
                for (int i = TickingBuffsCount - 1; i >= 0; i--)
                {
                    var ticking = TickingBuffs[i];
                    bool buffCompletedDuration = ticking.Tick(deltaTime);

                    // Tick-over-time buffs add this frame's share to the stat. Other kinds change
                    // nothing here and only count down their duration.
                    if(ticking.Buff.ApplicationType == BuffApplicationType.TickOverTime)
                    {
                        ChangeStatValue(StatMappedList[(int)ticking.Buff.StatType], ticking.Buff.TargetValue, ticking.AmountToApplyTick);

                    }

                    if (buffCompletedDuration)
                    {
                        RemoveBuff(TickingBuffs[i], RemoveBuffCause.Ticking);
                    }
                }
            }
        }

        public void AddBuff(Buff buff)
        {
            AddBuff(buff, AddBuffCause.Unknown);
        }

        public void AddBuff(Buff buff, AddBuffCause addBuffCause)
        {
            // Buffs on a stat type the entity does not have are ignored without a warning.
            if (!HasStatType(buff.StatType))
                return;

            var stat = StatMappedList[(int)buff.StatType];

            // Non-consumable stats have no current value, so buffs that read or target it are
            // refused. Consumable stats refuse hold-over-time buffs.
            if((stat is ConsumableStat) == false)
            {
                if(buff.ValueSource == BuffStatPercentageSourceValueType.PercentageOfCurrentValue)
                {
                    Debug.LogWarning("Attempting to apply buff \"" + buff.ID + " on a NonConsumableStat with wrong ValueSource (" + buff.ValueSource + ") setting - early return." , gameObject);
                    return;
                }

                if(buff.TargetValue == BuffStatTargetValueType.CurrentValue)
                {
                    Debug.LogWarning("Attempting to apply buff \"" + buff.ID + " on a NonConsumableStat with wrong TargetValue (" + buff.TargetValue + ") setting - early return.", gameObject);
                    return;
                }
            }
            else if(buff.ApplicationType == BuffApplicationType.HoldOverTime)
            {
                Debug.LogWarning("Attempting to apply buff \"" + buff.ID + " on a ConsumableStat with wrong ApplicationType (" + buff.ApplicationType + ") setting - early return.", gameObject);
                return;
            }

            // Scales the raw value by the chosen source. For example, Value 0.2 with
            // PercentageOfBaseValue on a base of 50 gives 10. Any other source leaves Value
            // unchanged.
            float amount = buff.Value;

            if (buff.ValueSource == BuffStatPercentageSourceValueType.PercentageOfBaseValue)
            {
                amount *= stat.BaseValue;
            }
            else if (buff.ValueSource == BuffStatPercentageSourceValueType.PercentageOfCurrentValue)
            {
                amount *= ((ConsumableStat)stat).CurrentValue;
            }
            else if (buff.ValueSource == BuffStatPercentageSourceValueType.PercentageOfFinalValue)
            {
                amount *= stat.FinalValue;
            }

            if (buff.ApplicationType == BuffApplicationType.Instant)
            {
                // Positive health gains are scaled by the HealthGainBonus final value, so 10 with
                // a bonus of 1.5 becomes 15.
                if(buff.StatType == StatType.Health && amount > 0 && HasStatType(StatType.HealthGainBonus))
                {
                    amount *= GetStatOfType(StatType.HealthGainBonus).FinalValue;
                }

                // Picks the value the change shows up in, so the reported delta includes clamping.
                // For example, with BaseValue 95, MaxValue 100 and no modifiers, a +10 base change
                // on a tracked final value reports 5.
                var useCurrentValue = buff.TargetValue == BuffStatTargetValueType.CurrentValue || (buff.TargetValue == BuffStatTargetValueType.BaseValue && stat is ConsumableStat && StatTypeConsumabilityMap.Instance.GetDataForType(buff.StatType).TrackFinalValueChangeOnBuff == false);

                float valueBefore;

                if(useCurrentValue)
                {
                    valueBefore = ((ConsumableStat)stat).CurrentValue;
                }
                else
                {
                    valueBefore = stat.FinalValue;
                }

                ChangeStatValue(stat, buff.TargetValue, amount);

                float valueAfter;

                if (useCurrentValue)
                {
                    valueAfter = ((ConsumableStat)stat).CurrentValue;
                }
                else
                {
                    valueAfter = stat.FinalValue;
                }

                OnBuffInstantApplied.Invoke(buff, valueAfter - valueBefore);
            }
            else
            {
                // Hold-over-time buffs take full effect now and are reversed by RemoveBuff when
                // they end. Both they and tick-over-time buffs are then tracked as ticking buffs.
                if(buff.ApplicationType == BuffApplicationType.HoldOverTime)
                {
                    var useCurrentValue = buff.TargetValue == BuffStatTargetValueType.CurrentValue || (buff.TargetValue == BuffStatTargetValueType.BaseValue && stat is ConsumableStat);

                    float valueBefore;

                    if (useCurrentValue)
                    {
                        valueBefore = ((ConsumableStat)stat).CurrentValue;
                    }
                    else
                    {
                        valueBefore = stat.FinalValue;
                    }

                    ChangeStatValue(stat, buff.TargetValue, amount);

                    float valueAfter;

                    if (useCurrentValue)
                    {
                        valueAfter = ((ConsumableStat)stat).CurrentValue;
                    }
                    else
                    {
                        valueAfter = stat.FinalValue;
                    }

                    OnBuffHoldOverTimeApplied.Invoke(buff, valueAfter - valueBefore);
                }

                var ticking = new TickingBuffData();
                ticking.AmountToApplyPrecalculated = amount;
                ticking.Buff = buff;

                // Without AllowIdentical, the first tracked buff with the same ID is removed after
                // this one has been applied. For hold-over-time buffs, this takes the old offset
                // off while the new one stays.
                if(buff.AllowIdentical == false)
                {
                    if (string.IsNullOrEmpty(buff.ID))
                    {
                        Debug.LogWarning("Ticking buff with AllowIdentical = false that has no ID! Skipping removal!");
                    }
                    else
                    {
                        RemoveBuffByID(buff.ID);
                    }
                }

                TickingBuffs.Add(ticking);
                TickingBuffsCount++;
                OnBuffAdded.Invoke(ticking.Buff, ticking.AmountToApplyPrecalculated);
            }
        }

        /// <summary>
        /// Reverses a hold-over-time buff's offset, drops it from the list and raises
        /// OnBuffRemoved. Only removals by ticking notify the buff itself through
        /// OnRemovedByTicking.
        /// </summary>
        protected void RemoveBuff(TickingBuffData ticking, RemoveBuffCause cause)
        {
            if (ticking.Buff.ApplicationType == BuffApplicationType.HoldOverTime)
            {
                RemoveStatValue(StatMappedList[(int)ticking.Buff.StatType], ticking.Buff.TargetValue, ticking.AmountToApplyPrecalculated);
            }

            if (TickingBuffs.Remove(ticking))
            {
                TickingBuffsCount--;
            }
            else
            {
                Debug.LogError($"Could not remove ticking buff from list");
            }

            if (cause == RemoveBuffCause.Ticking)
            {
                ticking.Buff.OnRemovedByTicking(this);
            }

            OnBuffRemoved.Invoke(ticking.Buff, ticking.AmountToApplyPrecalculated);
        }

        private void RemoveStatValue(NonConsumableStat stat, BuffStatTargetValueType target, float valueOffset)
        {
            switch (target)
            {
                case BuffStatTargetValueType.BaseValue:
                    // Undoes the matching ChangeStatValue operation. Modifier removal works only
                    // when the offset equals the float that was added.
                    stat.BaseValue -= valueOffset;
                    break;
                case BuffStatTargetValueType.ModifierAddValue:
                    stat.RemoveAdditionModifier(valueOffset);
                    break;
                case BuffStatTargetValueType.ModifierMultiplyValue:
                    stat.RemoveMultiplyModifier(valueOffset);
                    break;
                case BuffStatTargetValueType.CurrentValue:
                    var consumable = stat as ConsumableStat;
                    StatCurrentValueUpdate(consumable, valueOffset);
                    break;
            }
        }

        /// <summary>
        /// Maps the buff's target to one stat operation: a base value shift, an added addition or
        /// multiply modifier, or a current value change. AddBuff refuses CurrentValue targets on
        /// non-consumable stats, so the cast gets a ConsumableStat when the call comes from there.
        /// </summary>
        private void ChangeStatValue(NonConsumableStat stat, BuffStatTargetValueType target, float valueOffset)
        {
            switch (target)
            {
                case BuffStatTargetValueType.BaseValue:
                    stat.BaseValue += valueOffset;
                    break;
                case BuffStatTargetValueType.ModifierAddValue:
                    stat.AddAdditionModifier(valueOffset);
                    break;
                case BuffStatTargetValueType.ModifierMultiplyValue:
                    stat.AddMultiplyModifier(valueOffset);
                    break;
                case BuffStatTargetValueType.CurrentValue:
                    var consumable = stat as ConsumableStat;
                    StatCurrentValueUpdate(consumable, valueOffset);
                    break;
            }
        }

        /// <summary>
        /// Overridable hook for every current value change made by buffs.
        /// </summary>
        protected virtual void StatCurrentValueUpdate(ConsumableStat stat, float valueOffset)
        {
            stat.CurrentValue += valueOffset;
        }

        /// <summary>
        /// Removes only the first ticking buff with this ID, scanning from the front. Nothing
        /// happens when none matches.
        /// </summary>
        public void RemoveBuffByID(string buffID)
        {
            int removedElementIndex = -1;
            for (int i = 0; i < TickingBuffsCount; i++)
            {
                if (TickingBuffs[i].Buff.ID.Equals(buffID))
                {
                    removedElementIndex = i;
                    break;
                }
            }

            if(removedElementIndex >= 0)
            {
                RemoveBuff(TickingBuffs[removedElementIndex], RemoveBuffCause.Unknown);
            }
        }

        /// <summary>
        /// Matches by ID rather than by instance and removes a single buff, the most recently added
        /// match.
        /// </summary>
        public void RemoveBuff(Buff buff)
        {
            if (TickingBuffsCount > 0)
            {
                for (int i = TickingBuffsCount - 1; i >= 0; i--)
                {
                    if (TickingBuffs[i].Buff.ID.Equals(buff.ID))
                    {
                        RemoveBuff(TickingBuffs[i], RemoveBuffCause.Unknown);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every ticking buff from back to front, reversing hold-over-time offsets. The
        /// Unknown cause means OnRemovedByTicking is not called.
        /// </summary>
        public void RemoveAllBuffs()
        {
            if (TickingBuffsCount > 0)
            {
                for (int i = TickingBuffsCount - 1; i >= 0; i--)
                {
                    RemoveBuff(TickingBuffs[i], RemoveBuffCause.Unknown);
                }
            }
        }
    }
}
