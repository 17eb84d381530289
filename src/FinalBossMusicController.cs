/*
 * Switches to final boss music once. StartMusic detaches the engagement controller from player
 * states, sets the galaxy track, then forces the engagement music state. StopMusic drops to
 * base-only.
 */
using StatSystem;
using UnityEngine;

/// <summary>
/// Final Boss Music Controller
/// </summary>
public class FinalBossMusicController : MonoBehaviour
{
    public SetGalaxyMusicEffect SetGalaxyMusicEffectEngagement;

    public bool DidStartMusic;

    public void StartMusic()
    {
        if (DidStartMusic)
        {
            return;
        }
        DidStartMusic = true;

        AudioMusicEngagementController.Instance.Unsubscribe();
        SetGalaxyMusicEffectEngagement.TriggerWithSelf();
        AudioMusicEngagementController.Instance.GoToEngagementState();
    }

    public void StopMusic()
    {
        AudioMusicEngagementController.Instance.GoToBaseOnlyState();
    }
}
