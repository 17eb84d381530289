using UnityEngine;

namespace StatSystem
{
    [System.Serializable]
    public class TickingBuffData
    {
        public Buff Buff;
        public float CurrentDuration;

        // The amount that was precalculated to be applied when the buff was added
        public float AmountToApplyPrecalculated;
        // Temp value that updates every tick based on deltaTime
        public float AmountToApplyTick;
        // Only used on TickOverTime, the amount that has been already applied during the duration of the buff
        public float AmountToApplyTotal;

        // returns true when this ticking data has completed its duration completely
        public bool Tick(float deltaTime)
        {
            CurrentDuration += deltaTime;

            if(Buff.ApplicationType == BuffApplicationType.TickOverTime)
            {
                // A negative duration means the buff never ends and applies
                // AmountToApplyPrecalculated per second.
                if(Buff.Duration >= 0)
                {
                    float delta = deltaTime;

                    if (CurrentDuration >= Buff.Duration)
                    {
                        // This tick (and this frame) is the last one!
                        delta = CurrentDuration - Buff.Duration;
                    }

                    // Example: amount 10 over a duration of 2, at a delta of 0.5, applies 2.5 this
                    // tick.
                    AmountToApplyTick = (AmountToApplyPrecalculated * delta) / Buff.Duration;
                }
                else
                {
                    AmountToApplyTick = AmountToApplyPrecalculated * deltaTime;
                }
            }

            // Negative duration never completes; removal must be done elsewhere.
            bool completedCurrentDuration = Buff.Duration >= 0 && CurrentDuration >= Buff.Duration;

            if (completedCurrentDuration)
            {
                // On the last tick the remainder is applied, so the total across ticks equals the
                // precalculated amount regardless of frame timing.
                AmountToApplyTick = AmountToApplyPrecalculated - AmountToApplyTotal;
            }
            else
            {
                AmountToApplyTotal += AmountToApplyTick;
            }

            return completedCurrentDuration;
        }
    }
}
