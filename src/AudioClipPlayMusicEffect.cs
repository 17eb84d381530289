using Belvaren.Systems.TriggerEffect;

using UnityEngine;

/// <summary>
/// This effect triggers the audio manager to play music
/// </summary>
public class AudioClipPlayMusicEffect : AbstractEffect
{
    public AudioClipPlayData AudioClipPlayData_Music;
    
    /// <summary>
    /// The cross-fade time is passed through unchanged; negative values select the manager's
    /// default.
    /// </summary>
    [Header("Time < 0 uses DefaultCrossfadeTime on AudioMixerDataManager")]
    public float CrossfadeTime = -1f;
    
    public override void Trigger(GameObject gameObject)
    {
        AudioClipPlayData_Music.CrossFadeMusic(CrossfadeTime);
    }
}
