/*
 * Plays a list of effects at scheduled times after it starts, then raises OnDone, repeating if
 * IsLooping is set. Each enable copies Events into a list sorted by time. With StartOnEnable set,
 * it then starts a coroutine that adds up frame time in scaled or unscaled seconds. The coroutine
 * fires every event whose time falls within the current frame's step.
 */
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

namespace Belvaren.Systems.TriggerEffect
{
    public class TimeSequenceTrigger : PoolSpawnedMonoBehaviour
    {
        [Serializable]
        public struct TimeEvent
        {
            public float Time;
            public AbstractEffect Effect;
        }

        public List<TimeEvent> Events = new List<TimeEvent>();
        public UnityEvent OnDone = new UnityEvent();

        public bool StartOnEnable = true;
        public bool UseScaledTime = true;
        public bool IsLooping;

        private List<TimeEvent> _sorted;

        protected override void OnEachEnable()
        {
            base.OnEachEnable();
            // Sorting a copy leaves the serialized Events order untouched. List.Sort is unstable,
            // so events with equal times may fire in either order.
            _sorted = new List<TimeEvent>(Events);
            _sorted.Sort((te1, te2) =>
            {
                return te1.Time.CompareTo(te2.Time);
            });

            if (StartOnEnable)
            {
                StartRoutine();
            }
        }

        public void StartRoutine()
        {
            StartCoroutine(MainCoroutine());
        }

        IEnumerator MainCoroutine()
        {
            var time = 0f;
            var currentIndex = 0;
            while (true)
            {
                float deltaTime;
                if (UseScaledTime)
                {
                    deltaTime = Time.deltaTime;

                }
                else
                {
                    deltaTime = Time.unscaledDeltaTime;
                }


                while (currentIndex < _sorted.Count)
                {
                    var nextTime = _sorted[currentIndex].Time;
                    // An event fires when its time is at most one frame's delta ahead. Example: at
                    // time 0.9 with delta 0.2, an event at 1.0 fires now, 0.1 early, rather than
                    // on the next frame.
                    if (nextTime - time <= deltaTime)
                    {
                        // Each event needs an Effect assigned, because it is called without a
                        // check.
                        _sorted[currentIndex].Effect.Trigger(gameObject);
                        currentIndex++;
                    }
                    else
                    {
                        break;
                    }
                }

                // With IsLooping set, the index and time are reset so the events repeat from the
                // start on the next frame.
                if (currentIndex >= _sorted.Count)
                {
                    // Raised after every pass through the list. With an empty Events list it is
                    // raised on the first frame, and when looping, on every frame.
                    OnDone.Invoke();
                    if (!IsLooping)
                    {
                        yield break;
                    }
                    currentIndex = 0;
                    time = 0f;
                    yield return null;
                    continue;
                }

                time += deltaTime;

                yield return null;
            }
        }

        void OnDisable()
        {
        }
    }
}
