using UnityEngine;

namespace StatSystem
{
    /// <summary>
    /// Trigers when stat changes by more than Amount in the chosen direction.
    /// </summary>
    [CreateAssetMenu(menuName = "Data/Triggers/StatChanged", fileName = "StatChangedTrigger")]
    public class StatChangedTriggerEventType : TriggerEventTypeAbstract
    {
        public bool IsPercentage = true;
        /// <summary>
        /// Must be a consumable stat the entity has, or Setup logs an error and subscribes nothing.
        /// </summary>
        public StatType value;
        /// <summary>
        /// True fires on decreases, false on increases; an unchanged value never fires.
        /// </summary>
        public bool IsChangeFromMoreToLess;
        /// <summary>
        /// Compared against the absolute change with a strict greater-than, so a change equal to
        /// Amount does not fire. With IsPercentage it is a share of the stat's final value, 0.3
        /// for 30%.
        /// </summary>
        public float Amount;

        private StatEntity _myEntity;
        private RuntimeTriggeredCooldownBuff _myBuff;

        public override void Setup(RuntimeTriggeredCooldownBuff buff, EntityInterface Entity)
        {
            // Only the DestroyableStatEntity is watched, not the wider entity interface.
            _myEntity = Entity.DestroyableStatEntity;
            _myBuff = buff;

            if (!_myEntity.HasStatType(value))
            {
                Debug.LogError("Trying to add " + value + " stat trigger on entity that does not have " + value);
                return;
            }

            if (!StatTypeConsumabilityMap.Instance.IsConsumable(value))
            {
                Debug.LogError("Trying to add stat trigger on NonConsumable stat " + value);
                return;
            }

            _myEntity.SubscribeOnSpecificStatChange(value, OnStatChanged);
        }

        public override void Unsetup(RuntimeTriggeredCooldownBuff buff)
        {
            // Runs even when Setup returned early, so unsubscribing must tolerate a handler never
            // added.
            _myEntity.UnsubscribeOnSpecificStatChange(value, OnStatChanged);
        }

        void OnStatChanged(NonConsumableStat stat, float oldValue, float newValue)
        {
            // The absolute difference, e.g. 100 to 70 gives 30; with IsPercentage and a final
            // value of 100, 0.3.
            float delta = Mathf.Abs(oldValue - newValue) / (IsPercentage ? stat.FinalValue : 1f);
            if (IsChangeFromMoreToLess && oldValue > newValue || 
                !IsChangeFromMoreToLess && oldValue < newValue)
            {
                if (delta > Amount)
                {
                    Apply();
                }
            }
        }

        public override void Apply()
        {
            _myBuff.ApplyFromEvent();
        }

        public override TriggerEventTypeAbstract Clone()
        {
            // Buff and entity references are not copied; Setup must run on the clone.
            StatChangedTriggerEventType clone = ScriptableObject.CreateInstance<StatChangedTriggerEventType>();
            clone.value = value;
            clone.IsChangeFromMoreToLess = IsChangeFromMoreToLess;
            clone.Amount = Amount;
            clone.IsPercentage = IsPercentage;

            return clone;
        }
    }
}
