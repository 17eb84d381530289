using Belvaren.Systems.TriggerEffect;
using UnityEngine;

/// <summary>
/// There came a time when the balance towards completion, if we've killed/etc. enough
/// enough boss icons, we can play a new sound set instead of the ones given to us by the biome
/// </summary>
public class SetGalaxyMusicEffect : AbstractEffect
{
    public AudioClipPlayData AudioClipPlayData_Music;
    public int TrackIndex;
    public bool TriggerWithSelfAfterSet = true;

    public void TriggerWithSelf()
    {
        Trigger(gameObject);
    }

    /// <summary>
    /// The passed object is ignored. TriggerWithSelfAfterSet is forwarded, but SetNewACPD triggers
    /// the clip regardless of its value.
    /// </summary>
    public override void Trigger(GameObject gameObject)
    {
        GalaxyMusicRuntimeManager.Instance.SetNewACPD(AudioClipPlayData_Music, TrackIndex, TriggerWithSelfAfterSet);
    }
}
