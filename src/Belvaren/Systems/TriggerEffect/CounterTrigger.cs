/*
 * A trigger that fires when a running count meets a single comparison against TargetAmount.
 * AddToCounter updates the count and calls the base Trigger with this object whenever
 * CheckCondition holds. Each spawn resets the count to StartingAmount. If the range option is on,
 * each spawn also rerolls TargetAmount from TargetAmountRange.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Belvaren.Systems.TriggerEffect
{
    public class CounterTrigger : AbstractTrigger
    {
        public enum ConditionType
        {
            Equals,
            Greater,
            Less
        }

        public ConditionType Type;
        public int TargetAmount;
        public int StartingAmount;

        [Header("Target Range")]
        public bool UseTargetAmountRange;
        public Vector2Int TargetAmountRange = new Vector2Int(1, 1);

        [Header("Runtime")]
        [SerializeField]
        private int _currentAmount;
        public int CurrentAmount
        {
            get { return _currentAmount; }
            private set { _currentAmount = value; }
        }

        protected override void OnSpawnEnable()
        {
            base.OnSpawnEnable();
            _currentAmount = StartingAmount;

            if (UseTargetAmountRange)
            {
                // Overwrites TargetAmount itself, so the inspector value is replaced after the
                // first spawn.
                TargetAmount = TargetAmountRange.Random();
            }
        }

        public void AddToCounter(int amount=1)
        {
            CurrentAmount += amount;

            // Fires on every call while the condition holds. Example: Greater with target 3,
            // starting from 0, fires on the fourth, fifth and later calls. Equals fires only when
            // the count lands exactly on the target.
            if (CheckCondition())
            {
                Trigger(gameObject);
            }
        }

        public bool CheckCondition()
        {
            switch (Type)
            {
                case ConditionType.Equals:
                    return CurrentAmount == TargetAmount;
                case ConditionType.Greater:
                    return CurrentAmount > TargetAmount;
                case ConditionType.Less:
                    return CurrentAmount < TargetAmount;
            }
            return false;
        }
    }
}
