/*
 * Returns an object to the pool, either at once or after WaitForSeconds. The object is the
 * triggering one, the assigned Target, or this object, in that order of priority. A delay runs as
 * a coroutine, and its handle is kept so that despawning this component stops it. With
 * StartOnEnable, the effect triggers itself on each spawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Utilities;

namespace Belvaren.Systems.TriggerEffect
{
    public class DespawnEffect : AbstractEffect
    {
        public bool TriggeringIsTarget;
        public GameObject Target;
        public float WaitForSeconds;
        public bool StartOnEnable = false;

        private Coroutine _waitForTimeCoroutine;

        public override void Trigger(GameObject triggeringGameObject)
        {
            // An inactive object cannot start coroutines, so triggers arriving while inactive are
            // dropped entirely, including immediate despawns.
            if(gameObject.activeInHierarchy)
            {
                if (TriggeringIsTarget)
                {
                    // WaitForSeconds counts scaled time and would never finish at timeScale 0, so
                    // the despawn happens at once instead. Example: WaitForSeconds 2 at timeScale
                    // 0 despawns immediately.
                    if (WaitForSeconds > 0 && Time.timeScale > 0)
                    {
                        // Only the latest handle is kept; a second delayed trigger replaces the
                        // reference to the first.
                        _waitForTimeCoroutine = StartCoroutine(DespawnAfter(triggeringGameObject.transform, WaitForSeconds));
                    }
                    else
                    {
                        Pool.Instance.Despawn(triggeringGameObject.transform);
                    }
                }
                else if (Target != null)
                {
                    if (WaitForSeconds > 0 && Time.timeScale > 0)
                    {
                        _waitForTimeCoroutine = StartCoroutine(DespawnAfter(Target.transform, WaitForSeconds));
                    }
                    else
                    {
                        Pool.Instance.Despawn(Target.transform);
                    }
                }
                else
                {
                    if (WaitForSeconds > 0 && Time.timeScale > 0)
                    {
                        _waitForTimeCoroutine = StartCoroutine(DespawnAfter(transform, WaitForSeconds));
                    }
                    else
                    {
                        Pool.Instance.Despawn(transform);
                    }
                }
            }
        }

        private IEnumerator DespawnAfter(Transform target, float time)
        {
            yield return new WaitForSeconds(time);

            Pool.Instance.Despawn(target);
        }

        protected override void OnDespawnDisable()
        {
            base.OnDespawnDisable();

            // Stops the pending despawn so it cannot fire after this pooled copy has been reused.
            if (_waitForTimeCoroutine != null)
            {
                StopCoroutine(_waitForTimeCoroutine);
            }
        }

        protected override void OnSpawnEnable()
        {
            base.OnSpawnEnable();

            if(StartOnEnable)
            {
                // Passes this object, so TriggeringIsTarget also despawns this object.
                Trigger(gameObject);
            }
        }
    }
}
