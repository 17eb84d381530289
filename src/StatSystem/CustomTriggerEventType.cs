/*
 * Lets a triggered cooldown buff fire on one of several entity events, chosen by EventType. Setup
 * stores the buff and the entity and subscribes a handler to that event. Unsetup removes the same
 * handler from the stored entity, so it must follow Setup on the same instance. Each handler calls
 * Apply, which asks the buff to apply itself and leaves the cooldown check to it.
 */
using System.Linq;
using UnityEngine;

namespace StatSystem
{
    /// <summary>
    /// Trigers when something in that enum happen,
    /// will have more ways to interact specific for those events.
    /// Be carefull when adding custom event to unsubscribe from it on remove!
    /// Add it to trigger setup and unsetup!
    /// </summary>
    [CreateAssetMenu(menuName = "Data/Triggers/Custom", fileName = "CustomTrigger")]
    public class CustomTriggerEventType : TriggerEventTypeAbstract
    {
        public CustomEventType EventType;

        private RuntimeTriggeredCooldownBuff _myBuff;
        private EntityInterface _myEntity;

        public override void Setup(RuntimeTriggeredCooldownBuff buff, EntityInterface entity)
        {
            _myBuff = buff;
            _myEntity = entity;
            // An event type with no case subscribes nothing, and Unsetup likewise removes nothing
            // for it.
            switch (EventType)
            {
                case CustomEventType.OnBoost:
                    _myEntity.EntityMovement.OnEntityBoost.AddListener(OnCustomEvent);
                    break;
                case CustomEventType.OnShieldBreak:
                    _myEntity.DestroyableStatEntity.OnShieldBreak.AddListener(OnCustomDestroyableStatEntityEvent);
                    break;
                case CustomEventType.OnShieldStartedCharging:
                    _myEntity.DestroyableStatEntity.OnShieldChargingStarted.AddListener(OnCustomDestroyableStatEntityEvent);
                    break;
            }
        }

        public override void Unsetup(RuntimeTriggeredCooldownBuff buff)
        {
            // The buff parameter is unused; removal goes through the entity stored by Setup.
            switch (EventType)
            {
                case CustomEventType.OnBoost:
                    _myEntity.EntityMovement.OnEntityBoost.RemoveListener(OnCustomEvent);
                    break;
                case CustomEventType.OnShieldBreak:
                    _myEntity.DestroyableStatEntity.OnShieldBreak.RemoveListener(OnCustomDestroyableStatEntityEvent);
                    break;
                case CustomEventType.OnShieldStartedCharging:
                    _myEntity.DestroyableStatEntity.OnShieldChargingStarted.RemoveListener(OnCustomDestroyableStatEntityEvent);
                    break;
            }
        }

        void OnCustomEvent()
        {
            Apply();
        }

        /// <summary>
        /// The entity argument is ignored, so both shield events apply the buff in the same way.
        /// </summary>
        void OnCustomDestroyableStatEntityEvent(DestroyableStatEntity destroyableStatEntity)
        {
            Apply();
        }

        public override void Apply()
        {
            _myBuff.ApplyFromEvent();
        }

        public override TriggerEventTypeAbstract Clone()
        {
            // Only EventType is copied, so the clone has no buff or entity until its own Setup
            // runs.
            CustomTriggerEventType clone = ScriptableObject.CreateInstance<CustomTriggerEventType>();
            clone.EventType = EventType;

            return clone;
        }
    }
}
