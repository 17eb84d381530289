/*
 * When triggered, spawns the fixed FloatingText at this effect's own transform and ignores the
 * passed object.
 */
using UnityEngine;
using Belvaren.Systems.TriggerEffect;

public class FloatingTextEffect : AbstractEffect
{
    public string FloatingText = "Text";

    public bool AnchorToTransform = true;

    private Transform _myTransform;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        _myTransform = this.transform;
    }

    public override void Trigger(GameObject gameObject)
    {
        WorldSpaceFloatingTextManager.Instance.SpawnText(_myTransform, AnchorToTransform, FloatingText);
    }
}
