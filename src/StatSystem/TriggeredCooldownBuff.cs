using System.Collections.Generic;
using UnityEngine;

namespace StatSystem
{
    /// <summary>
    /// To add new Trigger event create a new class that inherits
    /// TriggerEventTypeAbstract.
    /// </summary>
    [CreateAssetMenu(menuName = "Data/Buffs/TriggeredCooldownBuff", fileName = "TriggeredCooldownBuff")]
    public class TriggeredCooldownBuff : ScriptableObject
    {
        public string BuffName;
        /// <summary>
        /// Template asset; the runtime buff holds its own clone of it.
        /// </summary>
        public TriggerEventTypeAbstract BuffActivationEventAssetReference;

        /// <summary>
        /// Seconds between activations, counted down by RuntimeTriggeredCooldownBuff.
        /// </summary>
        public float Cooldown;
        public List<Buff> Buffs;
        public List<GameObject> Objects;
    }
}
