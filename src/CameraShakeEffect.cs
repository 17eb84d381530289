/*
 * Starts a named camera-shake preset, centred on the triggering object's position or, with
 * OnTriggeringPosition off, started without a position. Nothing happens while no
 * CameraShakeManager instance exists.
 */
using UnityEngine;
using UnityEngine.Events;
using Belvaren.Systems.TriggerEffect;

public class CameraShakeEffect : AbstractEffect {

    public string ShakePresetName;
    public bool OnTriggeringPosition = true;

    public override void Trigger(GameObject gameObject)
    {
        if(CameraShakeManager.Instance != null)
        {
            if(OnTriggeringPosition)
            {
                CameraShakeManager.Instance.StartShake(ShakePresetName, gameObject.transform.position);
            }
            else
            {
                CameraShakeManager.Instance.StartShake(ShakePresetName);
            }
        }
    }
}
