/*
 * A serializable plain class that passes one call on to a UnityEvent and a list of effects. A
 * component can embed it and fire effects without itself being a trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ExternalCallTrigger
{
    public List<Belvaren.Systems.TriggerEffect.AbstractEffect> Effects = new List<Belvaren.Systems.TriggerEffect.AbstractEffect>();

    [ContextMenu("Force Trigger null")]
    public void Trigger()
    {
        Trigger(null);
    }

    [System.Serializable]
    public class TriggerEvent : UnityEvent<GameObject> { }
    public TriggerEvent OnTrigger = new TriggerEvent();

    public virtual void Trigger(GameObject gameObject)
    {
        // OnTrigger listeners run first, then each effect in list order.
        OnTrigger?.Invoke(gameObject);

        if (Effects != null)
        {
            for (int i = 0; i < Effects.Count; i++)
            {
                if (Effects[i] != null)
                {
                    Effects[i].Trigger(gameObject);
                } else
                {
                    // A null entry is skipped with a warning, and the loop continues with the
                    // rest.
                    Debug.LogWarning("A nullreference effect was triggered", gameObject);
                }                
            }
        }
    }
}
