/*
 * Runtime state of a TriggeredCooldownBuff for one entity. Setup binds the entity and clears the
 * cooldown, UpdateCooldown counts it down, and ApplyFromEvent adds the buffs and spawns the
 * objects once it is ready.
 */
using UnityEngine;
using Utilities;

namespace StatSystem
{
    public class RuntimeTriggeredCooldownBuff : ScriptableObject
    {
        public TriggeredCooldownBuff Buff;

        private StatEntity _myEntity;

        public TriggerEventTypeAbstract TriggerEventScriptableObjectInstance;

        public float CurrentCooldown;
        public bool CanBeActivated;

        public void UpdateCooldown(float deltaTime)
        {
            // Not clamped, so the value can fall below zero; any value at or below 0 counts as
            // ready.
            CurrentCooldown -= deltaTime;
        }

        public void Setup(StatEntity entity)
        {
            CurrentCooldown = 0f;
            _myEntity = entity;
            CanBeActivated = true;
        }

        /// <summary>
        /// Apply buffs and spawn objects when off cooldown.
        /// </summary>
        public void ApplyFromEvent()
        {
            if (CanBeActivated && CurrentCooldown <= 0f)
            {
                for (int i = 0; i < Buff.Buffs.Count; i++)
                {
                    _myEntity.AddBuff(Buff.Buffs[i], StatEntity.AddBuffCause.Unknown);
                }

                for (int i = 0; i < Buff.Objects.Count; i++)
                {
                    Pool.Instance.Spawn(Buff.Objects[i].transform, _myEntity.transform.position, Quaternion.identity, null);
                }

                // Restarts the wait: with Cooldown 5 and one-second updates, the next event
                // applies after 5 seconds.
                CurrentCooldown = Buff.Cooldown;
            }
        }
    }
}
