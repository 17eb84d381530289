/*
 * A trigger effect that ignores the given object and broadcasts its configured string through
 * GameLogic.
 */
using Belvaren.Systems.TriggerEffect;
using UnityEngine;

public class BroadcastStringEffect : AbstractEffect
{
    public string BroadcastString = string.Empty;

    public BroadcastStringEffect()
    {
    }

    public override void Trigger(GameObject gameObject)
    {
        GameLogic.Instance.InvokeBroadcastString(BroadcastString);
    }
}
