using UnityEngine;

namespace StatSystem
{
    /// <summary>
    /// Assets are shared, so each buff uses a Clone and Setup runs on that copy.
    /// </summary>
    public abstract class TriggerEventTypeAbstract : ScriptableObject
    {
        /// <summary>
        /// Should subscribe on event here with call to
        /// Apply().
        /// </summary>
        public abstract void Setup(RuntimeTriggeredCooldownBuff buff, EntityInterface Entity);
        /// <summary>
        /// Should unsubscribe on event here.
        /// </summary>
        public abstract void Unsetup(RuntimeTriggeredCooldownBuff buff);
        /// <summary>
        /// Should call buff.ApplyFromEvent();
        /// </summary>
        public abstract void Apply();

        /// <summary>
        /// Returns a fresh instance with configuration only, no subscriptions.
        /// </summary>
        public abstract TriggerEventTypeAbstract Clone();
    }
}
