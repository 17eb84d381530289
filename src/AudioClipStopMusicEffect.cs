/*
 * Trigger effect that stops music through AudioRuntimeManager and ignores the triggering object.
 */
using Belvaren.Systems.TriggerEffect;
using UnityEngine;

public class AudioClipStopMusicEffect : AbstractEffect
{
    public override void Trigger(GameObject gameObject)
    {
        AudioRuntimeManager.Instance.MusicManager.StopMusic();
    }
}
