/*
 * Plays boss music in two parts: an intro clip, then a loop clip that starts once the intro clip's
 * length has passed. On Awake it unsubscribes the shared engagement music controller and drops it
 * to its base-only state, and it can start the battle straight away. DidStart makes
 * StartBossBattle run only once per component. FadeAndStop fades both sources over
 * FadeoutTimeOnDone and can return the engagement music to its base state.
 */
using UnityEngine;

public class GenericBossMusicController : MonoBehaviour
{
    [Header("Runtime")]
    public bool DidStart;

    [Header("Intro Properties")]
    public AudioClipPlayData BossIntroACPD;
    public AudioSource BossIntroAudioSource;

    [Header("Loop Properties")]
    public AudioClipPlayData BossLoopACPD;
    public AudioSource BossLoopAudioSource;
    public bool UseAnimationCurveForVolumeFade;
    public AnimationCurve Curve;

    [Header("Flags")]
    public bool PlayOnAwake = true;
    public bool MuteAllEngagementMusicOnStart;
    public bool RestoreToBaseMusicOnEnd;
    public float FadeoutTimeOnDone = 1f;
    
    private void Awake()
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
        
        if (PlayOnAwake)
        {
            StartBossBattle();
        }
    }

    /// <summary>
    /// Calling this method the 2nd time will do nothing
    /// </summary>
    public void StartBossBattle()
    {
        if (DidStart)
        {
            return;
        }
        
        DidStart = true;
        // The coroutine is started by name, so StopCoroutine can stop it with the same string.
        StartCoroutine(nameof(StartBossBattleCRT));
    }

    private System.Collections.IEnumerator StartBossBattleCRT()
    {
        if (MuteAllEngagementMusicOnStart)
        {
            AudioMusicEngagementController.Instance.GoToAllMuteState();
        }
        
        BossIntroACPD.PlayClip(BossIntroAudioSource);

        // The wait is the clip length looked up from AudioDataManager by the intro's clip and pack
        // IDs, so the loop is started as the intro clip runs out.
        yield return new WaitForSeconds(AudioDataManager.Instance
            .GetAudioClipByID(BossIntroACPD.ClipID, BossIntroACPD.DataPackID).length);
        
        BossLoopACPD.PlayClip(BossLoopAudioSource);
    }

    public void FadeAndStop()
    {
        // Both sources are faded, since either one may be playing, depending on whether the intro
        // had finished.
        BossIntroAudioSource.FadeAndStopTimed(this, FadeoutTimeOnDone, UseAnimationCurveForVolumeFade ? Curve : null);
        BossLoopAudioSource.FadeAndStopTimed(this, FadeoutTimeOnDone, UseAnimationCurveForVolumeFade ? Curve : null);

        if (RestoreToBaseMusicOnEnd)
        {
            AudioMusicEngagementController.Instance.GoToBaseOnlyState();
        }
    }
}
