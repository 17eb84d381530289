/*
 * Sequences the purple boss music across four sources. Entering the arena detaches the engagement
 * controller and drops it to base-only, then plays the pre-intro one-shot followed by the phase 1
 * loop. Phase1End swaps the phase 1 loop for the phase 2 intro, Phase2Ready swaps that intro for
 * the phase 2 loop, and Phase2End fades the phase 2 loop out.
 */
using StatSystem;
using System.Collections;
using UnityEngine;

/// <summary>
/// Purple Boss Music Controller
/// </summary>
public class PurpleBossMusicController : MonoBehaviour
{
    [Header("Phase 1 Intro")]
    public AudioClipPlayData Boss_Pre_Intro_O;
    public AudioSource Boss_Pre_Intro_O_AudioSource;

    [Header("Phase 1 Loop")]
    public AudioClipPlayData Boss_Phase1_L;
    public AudioSource Boss_Phase1_L_AudioSource;

    [Header("Phase 2 Intro")]
    public AudioClipPlayData Boss_Phase2_Intro_L;
    public AudioSource Boss_Phase2_Intro_L_AudioSource;

    [Header("Phase 2 Loop")]
    public AudioClipPlayData Boss_Phase2_L;
    public AudioSource Boss_Phase2_L_AudioSource;

    [Header("Shared")]
    public bool UseAnimationCurveForVolumeFade;
    public AnimationCurve Curve;
    public float Boss_Phase2_L_FadeoutTimeOnDone = 1f;

    public void EnterBossArena()
    {
        Debug.LogWarning("Just informing: Enter boss arena");

        if (AudioMusicEngagementController.Instance != null)
        {
            AudioMusicEngagementController.Instance.Unsubscribe();
            AudioMusicEngagementController.Instance.GoToBaseOnlyState();
        }
        else
        {
            Debug.LogError("No AudioMusicEngagementController!");
        }

        StartCoroutine("EnterBossArenaCRT");
    }

    private IEnumerator EnterBossArenaCRT()
    {
        Boss_Pre_Intro_O.PlayClip(Boss_Pre_Intro_O_AudioSource);

        // Waits for the intro clip's length, looked up through AudioDataManager by ClipID and
        // DataPackID, so the phase 1 loop starts as the intro ends.
        yield return new WaitForSeconds(AudioDataManager.Instance.GetAudioClipByID(Boss_Pre_Intro_O.ClipID, Boss_Pre_Intro_O.DataPackID).length);

        Boss_Phase1_L.PlayClip(Boss_Phase1_L_AudioSource);
    }

    public void Phase1End()
    {
        Debug.LogError("Phase1End");
        Boss_Phase1_L_AudioSource.Stop();
        Boss_Phase2_Intro_L.PlayClip(Boss_Phase2_Intro_L_AudioSource);
    }

    public void Phase2Ready()
    {
        Debug.LogError("Phase2Ready");
        Boss_Phase2_Intro_L_AudioSource.Stop();
        Boss_Phase2_L.PlayClip(Boss_Phase2_L_AudioSource);
    }

    public void Phase2End()
    {
        Debug.LogError("Phase2End");
        // Fades over Boss_Phase2_L_FadeoutTimeOnDone seconds, and a value of zero or less stops at
        // once; the curve is used only when UseAnimationCurveForVolumeFade is set.
        Boss_Phase2_L_AudioSource.FadeAndStopTimed(this, Boss_Phase2_L_FadeoutTimeOnDone, UseAnimationCurveForVolumeFade ? Curve : null);
    }
}
