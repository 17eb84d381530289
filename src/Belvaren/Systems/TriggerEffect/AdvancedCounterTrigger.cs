/*
 * Keeps a running total and fires any number of independent conditions against it. AddToCounter
 * changes the total, then tests every IntCondition in array order. Each condition that holds
 * invokes its own event and its own effect list with this object. The total resets to
 * StartingAmount in OnEnable, so each activation starts a fresh count.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Belvaren.Systems.TriggerEffect
{
    public class AdvancedCounterTrigger : PoolSpawnedMonoBehaviour
    {
        public enum ConditionType
        {
            Equals,
            Greater,
            Less
        }

        [System.Serializable]
        public struct IntCondition
        {
            public ConditionType Type;
            public int TargetAmount;

            public List<AbstractEffect> Effects;

            public AbstractTrigger.TriggerEvent OnTrigger;

            /// <summary>
            /// Example with TargetAmount 3: Equals holds only at 3, Greater holds at 4 and above,
            /// and Less holds at 2 and below. A value outside the enum returns false.
            /// </summary>
            public bool Check(int currentAmount)
            {
                switch (Type)
                {
                    case ConditionType.Equals:
                        return currentAmount == TargetAmount;
                    case ConditionType.Greater:
                        return currentAmount > TargetAmount;
                    case ConditionType.Less:
                        return currentAmount < TargetAmount;
                }
                return false;
            }

            /// <summary>
            /// The event runs first, then the effects. Either one may be left null in the
            /// inspector.
            /// </summary>
            public void Trigger(GameObject go)
            {
                if (OnTrigger != null)
                {
                    OnTrigger.Invoke(go);
                }

                if (Effects != null)
                {
                    Effects.TriggerAll(go);
                }
            }
        }

        public int StartingAmount;
        [SerializeField]
        private int _currentAmount;

        public int CurrentAmount
        {
            get { return _currentAmount; }
            private set { _currentAmount = value; }
        }

        /// <summary>
        /// Starts empty, so AddToCounter loops zero times until conditions are assigned.
        /// </summary>
        public IntCondition[] Conditions = new IntCondition[0];

        /// <summary>
        /// This resets the current count to StartingAmount.
        /// </summary>
        private void OnEnable()
        {
            CurrentAmount = StartingAmount;
        }

        public void AddToCounter(int amount=1)
        {
            CurrentAmount += amount;

            // Conditions are not exclusive, and each fires again on every call while it holds.
            // Example: StartingAmount 0 with conditions Equals 2 and Greater 1. The second call
            // reaches 2 and fires both; the third call fires only Greater.
            for (int i = 0; i < Conditions.Length; i++)
            {
                if(Conditions[i].Check(CurrentAmount))
                {
                    Conditions[i].Trigger(gameObject);
                }
            }
        }
    }
}
