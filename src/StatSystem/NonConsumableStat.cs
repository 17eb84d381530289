/*
 * A single-valued stat whose final value comes from the clamped base value plus the summed
 * addition modifiers, times the product of the multiply modifiers, clamped again to MinValue and
 * MaxValue. Changes to the base value or the modifiers raise an internal event. Once Initialize
 * has subscribed to that event, it recalculates the final value and raises OnFinalValueChanged.
 * Initialize subscribes only once and is triggered lazily by the first read of FinalValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StatSystem
{
    /// <summary>
    /// NonConsumable stats have single values. NonConsumableStat's can also have modifiers.
    /// Final value equation = (BaseValue + AdditionModifiers) * (MultiplyModifiers)
    /// </summary>
    [Serializable]
    public class NonConsumableStat
    {
        [Header("ID")]
        public StatType StatType;

        [Header("Values")]
        [SerializeField]
        private float _baseValue = 1;
        public float MinValue;
        public float MaxValue = 100;

        private float _finalValue;
        [SerializeField] private List<float> _multiplyModifiers = new List<float>();
        [SerializeField] private List<float> _additionModifiers = new List<float>();

        [Header("Events")]
        public bool AllowEvents = true;
        public SafeEvent<NonConsumableStat, float, float> OnBaseValueChanged = new SafeEvent<NonConsumableStat, float, float>();
        protected SafeEvent<NonConsumableStat, float> _onFinalValueChangedInternal = new SafeEvent<NonConsumableStat, float>();
        public SafeEvent<NonConsumableStat, float, float> OnFinalValueChanged = new SafeEvent<NonConsumableStat, float, float>();

        private bool _initialized;

        public float BaseValue
        {
            get
            {
                return _baseValue;
            }
            set
            {
                // Only a clamped value that differs from the stored one counts as a change. With
                // AllowEvents false, the base changes silently and the final value is not
                // recalculated here.
                var clamped = Mathf.Clamp(value, MinValue, MaxValue);

                if (clamped != _baseValue)
                {
                    var oldValue = _baseValue;
                    _baseValue = clamped;

                    if (AllowEvents)
                    {
                        OnBaseValueChanged.Invoke(this, oldValue, _baseValue);
                        _onFinalValueChangedInternal.Invoke(this, _finalValue);
                    }
                }
            }
        }

        public float ModifierMultiplyValue
        {
            get
            {
                // Product of all multiply modifiers, or 1 when there are none.
                float result = 1;

                for (int i = 0; i < _multiplyModifiers.Count; i++)
                {
                    result *= _multiplyModifiers[i];
                }

                return result;
            }
        }

        public float ModifierAddValue
        {
            get
            {
                // Sum of all addition modifiers, or 0 when there are none.
                float result = 0;

                for (int i = 0; i < _additionModifiers.Count; i++)
                {
                    result += _additionModifiers[i];
                }

                return result;
            }
        }

        public float FinalValue
        {
            get
            {
                if (!_initialized)
                {
                    Initialize();
                }
                return _finalValue;
            }
        }

        public void Initialize()
        {
            if (!_initialized)
            {
                _initialized = true;
                _onFinalValueChangedInternal.AddListener(UpdateFinalValue);
            }

            // Recalculates the final value and raises OnFinalValueChanged on every call, passing
            // BaseValue as the old value.
            UpdateFinalValue(this, BaseValue);
        }

        public void ForceRecalculateFinalValue()
        {
            // For example, base 10, addition modifiers 5 and -3, and multiply modifiers 1.5 and 2
            // give (10 + 2) * 3 = 36, which is then clamped to the bounds. No event is raised
            // here.
            _finalValue = Mathf.Clamp((BaseValue + ModifierAddValue) * ModifierMultiplyValue, MinValue, MaxValue);
        }

        protected virtual void UpdateFinalValue(NonConsumableStat stat ,float oldValue)
        {
            ForceRecalculateFinalValue();

            OnFinalValueChanged.Invoke(stat, oldValue, FinalValue);
        }

        public void AddMultiplyModifier(float factor)
        {
            _multiplyModifiers.Add(factor);

            _onFinalValueChangedInternal.Invoke(this, _finalValue);
        }

        /// <summary>
        /// List.Remove drops only the first modifier with exactly this value, so callers must pass
        /// the same float they added. The recalculation event fires even when nothing was removed.
        /// </summary>
        public bool RemoveMultiplyModifier(float factor)
        {
            var removed = _multiplyModifiers.Remove(factor);

            _onFinalValueChangedInternal.Invoke(this, _finalValue);

            return removed;
        }

        public void AddAdditionModifier(float scalar)
        {
            _additionModifiers.Add(scalar);

            _onFinalValueChangedInternal.Invoke(this, _finalValue);
        }

        public bool RemoveAdditionModifier(float scalar)
        {
            var removed = _additionModifiers.Remove(scalar);

            _onFinalValueChangedInternal.Invoke(this, _finalValue);

            return removed;
        }

        /// <summary>
        /// Compares the base value, not the final value, against MaxValue.
        /// </summary>
        public virtual bool IsAtMaxValue()
        {
            return Mathf.Approximately(BaseValue, MaxValue);
        }
    }
}
