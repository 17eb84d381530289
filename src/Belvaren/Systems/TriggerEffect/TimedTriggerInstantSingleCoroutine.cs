/*
 * Fires the trigger on a timer started on every enable, waiting TimeToWait in scaled time before
 * or after each fire. It repeats when IsLooping is set. With UseRandomTime, a new wait is drawn
 * from RandomTimeRange at the start of each cycle.
 */
using System.Collections;
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class TimedTriggerInstantSingleCoroutine : AbstractTrigger
    {
        public bool UseRandomTime = false;

        Coroutine _delayedDespawn;

        public bool IsLooping;
        public float TimeToWait = 1f;
        public Vector2 RandomTimeRange = new Vector2(1f, 1f);

        public bool WaitBeforeTrigger = false;

        void OnEnable()
        {
            _delayedDespawn = StartCoroutine(TriggerDelayed());
        }

        IEnumerator TriggerDelayed()
        {
            while (true)
            {
                if (UseRandomTime)
                {
                    TimeToWait = RandomTimeRange.Random();
                }

                // By default it fires at once on enable and then waits. A new WaitForSeconds is
                // made every cycle, so a change to TimeToWait applies from the next cycle.
                if (WaitBeforeTrigger)
                {
                    yield return new WaitForSeconds(TimeToWait);
                }

                Trigger(gameObject);

                if (!WaitBeforeTrigger)
                {
                    yield return new WaitForSeconds(TimeToWait);
                }

                if (!IsLooping)
                {
                    break;
                }
            }
        }

        void OnDisable()
        {
            if (_delayedDespawn != null)
            {
                StopCoroutine(_delayedDespawn);
            }
        }
    }
}
