/*
 * Fires the trigger after a delay, or fires at once and then waits, either once or repeatedly. The
 * delay is TimeToWait, or a new value from RandomTimeRange on each start and loop, counted in
 * scaled or unscaled time. The wait objects are cached between runs and rebuilt only when missing
 * or when random timing needs a new length. The coroutine starts on enable when StartOnEnable is
 * set, or through StartTimer, and is stopped on disable.
 */
using System.Collections;
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class TimedTrigger : AbstractTrigger
    {
        public bool UseRandomTime = false;

        Coroutine _delayedDespawn;

        public bool IsLooping;
        public float TimeToWait = 1f;
        public Vector2 RandomTimeRange = new Vector2(1f, 1f);

        public bool UseDelayBeforeTrigger = true;

        public bool StartOnEnable = true;
        public bool UseScaledTime = true;

        WaitForSeconds _wfs;
        WaitForSecondsRealtime _wfsr;

        void OnEnable()
        {
            if (StartOnEnable)
            {
                StartTimer();
            }
        }


        /// <summary>
        /// Each call starts another coroutine and keeps only the latest handle, so OnDisable stops
        /// only that one.
        /// </summary>
        public void StartTimer()
        {
            _delayedDespawn = StartCoroutine(TriggerDelayed());
        }

        IEnumerator TriggerDelayed()
        {
            if (UseRandomTime)
            {
                TimeToWait = RandomTimeRange.Random();
            }
            if (UseScaledTime)
            {
                // A cached wait keeps its first duration. Without UseRandomTime, a later change to
                // TimeToWait does not affect it.
                if (_wfs == null || UseRandomTime)
                {
                    _wfs = new WaitForSeconds(TimeToWait);
                }
            }
            else
            {
                if (_wfsr == null || UseRandomTime)
                {
                    _wfsr = new WaitForSecondsRealtime(TimeToWait);
                }
            }

            while (true)
            {
                // True waits and then fires; false fires at once and then waits. Either way, one
                // wait separates each pair of fires when looping.
                if (UseDelayBeforeTrigger)
                {
                    if (UseScaledTime)
                    {
                        yield return _wfs;
                    }
                    else
                    {
                        yield return _wfsr;
                    }
                }

                Trigger(gameObject);

                if (!UseDelayBeforeTrigger)
                {
                    if (UseScaledTime)
                    {
                        yield return _wfs;
                    }
                    else
                    {
                        yield return _wfsr;
                    }
                }

                if (!IsLooping)
                {
                    // Without looping, the coroutine ends after the single fire, or after the wait
                    // that follows it when firing first.
                    break;
                }
                else
                {
                    if (UseRandomTime)
                    {
                        TimeToWait = RandomTimeRange.Random();
                        if (UseScaledTime)
                        {
                            _wfs = new WaitForSeconds(TimeToWait);
                        }
                        else
                        {
                            _wfsr = new WaitForSecondsRealtime(TimeToWait);
                        }
                    }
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
