/*
 * Fans one trigger out to a list. OnTrigger is invoked first, then every listed effect receives
 * the same triggering object. With RandomDelay left at zero, the effects run immediately in list
 * order. Otherwise a coroutine runs them one by one, with a random wait after each.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using Belvaren.Systems.TriggerEffect;

namespace Belvaren.Systems.TriggerEffect
{
    public class EffectGroup : AbstractEffect
    {
        [Multiline]
        public string GroupName;

        // random delay between [x,y] in seconds
        public Vector2 RandomDelay = Vector2.zero;
        public AbstractTrigger.TriggerEvent OnTrigger = new AbstractTrigger.TriggerEvent();
        public List<AbstractEffect> Effects = new List<AbstractEffect>();

        public override void Trigger(GameObject gameObject)
        {
            if(OnTrigger != null)
            {
                OnTrigger.Invoke(gameObject);
            }
            
            if(Effects != null)
            {
                // Only an exact (0,0) takes the immediate path. A value such as (0, 0.5) uses the
                // coroutine even though some waits may be zero.
                if(RandomDelay == Vector2.zero)
                {
                    for (int i = 0; i < Effects.Count; i++)
                    {
                        if (Effects[i] != null)
                        {
                            Effects[i].Trigger(gameObject);
                        }
                        else
                        {
                            Debug.LogWarning("A nullreference effect was triggered", this);
                        }
                    }
                }
                else
                {
                    // Needs this object to be active. The coroutine reads Effects live, so changes
                    // to the list during a wait apply to later entries.
                    StartCoroutine(RandomDelayedTriggerAll(RandomDelay, gameObject));
                }
            }
        }

        private IEnumerator RandomDelayedTriggerAll(Vector2 randomDelay, GameObject target)
        {
            for (int i = 0; i < Effects.Count; i++)
            {
                if (Effects[i] != null)
                {
                    Effects[i].Trigger(target);
                    // A wait also follows the last effect, while null entries are skipped without
                    // waiting. Example: three effects with delay (1,2) fire at 0 s, then after 1–2
                    // s, then after another 1–2 s.
                    yield return new WaitForSeconds(randomDelay.Random());
                }
                else
                {
                    Debug.LogWarning("A nullreference effect was triggered", this);
                }
            }
        }
    }
}
