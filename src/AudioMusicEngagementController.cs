/*
 * Drives music states from the player's engagement state. Start subscribes to
 * PlayerEngagementRuntimeManager.OnStateChanged and applies the current state at once. Each
 * recognized transition schedules a coroutine that calls AudioMusicController.ChangeState after a
 * delay, and every scheduling path clears pending coroutines first, so only the latest request
 * lands. The public GoTo methods force a state, and Unsubscribe stops later engagement changes
 * from overriding them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Audio Music Engagement Controller
/// </summary>
public class AudioMusicEngagementController : MonoBehaviour
{
    /// <summary>
    /// Lazily resolved by the Instance getter with FindObjectOfType and cleared in OnDestroy when
    /// it points at this object.
    /// </summary>
    private static AudioMusicEngagementController _instance;

    [Header("Audio Music Controller")]
    public AudioMusicController AudioMusicController;

    [Header("State Names")]
    public string ExplorationStateID = "GoToExploration";
    public string EngagementStateID = "GoToEngagement";
    public string PostEngagementStateID = "GoToPostEngagement";
    public string BaseOnlyStateID = "GoToBaseOnly";
    public string AllMuteStateID = "AllMute";

    [Header("Timing")]
    public float DelayExplorationToEngaged;
    public float DelayEngagedToPostEngaged;
    public float DelayPostEngagedToEngaged;
    public float DelayPostEngagedToExploration;

    /// <summary>
    /// Handles of scheduled transitions; ClearCrt stops them all so a newer transition cancels an
    /// older pending one.
    /// </summary>
    private List<Coroutine> _crtList = new List<Coroutine>();

    public static AudioMusicEngagementController Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<AudioMusicEngagementController>();
            }

            return _instance;
        }
    }

    private void Start()
    {
        PlayerEngagementRuntimeManager.Instance.OnStateChanged.AddListener(OnEngagementStateChangedListener);

        UpdateByEngagementState(PlayerEngagementRuntimeManager.Instance.CurrentState);
    }

    public void Unsubscribe()
    {
        PlayerEngagementRuntimeManager.Instance.OnStateChanged.RemoveListener(OnEngagementStateChangedListener);
    }

    public void GoToBaseOnlyState()
    {
        ClearCrt();

        _crtList.Add(StartCoroutine(Crt(BaseOnlyStateID, 0f)));
    }

    public void GoToEngagementState()
    {
        ClearCrt();

        // Reuses the Exploration-to-Engaged delay, so a forced engagement waits as long as a
        // natural one.
        _crtList.Add(StartCoroutine(Crt(EngagementStateID, DelayExplorationToEngaged)));
    }

    public void GoToAllMuteState()
    {
        ClearCrt();

        _crtList.Add(StartCoroutine(Crt(AllMuteStateID, 0f)));
    }

    private void ClearCrt()
    {
        for(int i = 0; i < _crtList.Count; i++)
        {
            if(_crtList[i] != null)
            {
                StopCoroutine(_crtList[i]);
            }
        }

        _crtList.Clear();
    }

    /// <summary>
    /// Only four transitions schedule music; any other pair, such as Exploration to PostEngaged,
    /// changes nothing and leaves a pending transition running.
    /// </summary>
    private void OnEngagementStateChangedListener(PlayerEngagementStateType oldState, PlayerEngagementStateType newState)
    {
        if(oldState == PlayerEngagementStateType.Exploration && newState == PlayerEngagementStateType.Engaged)
        {
            ClearCrt();

            _crtList.Add(StartCoroutine(Crt(EngagementStateID, DelayExplorationToEngaged)));
        }
        else if(oldState == PlayerEngagementStateType.Engaged && newState == PlayerEngagementStateType.PostEngaged)
        {
            ClearCrt();

            _crtList.Add(StartCoroutine(Crt(PostEngagementStateID, DelayEngagedToPostEngaged)));
        }
        else if(oldState == PlayerEngagementStateType.PostEngaged && newState == PlayerEngagementStateType.Engaged)
        {
            ClearCrt();

            _crtList.Add(StartCoroutine(Crt(EngagementStateID, DelayPostEngagedToEngaged)));
        }
        else if(oldState == PlayerEngagementStateType.PostEngaged && newState == PlayerEngagementStateType.Exploration)
        {
            ClearCrt();

            _crtList.Add(StartCoroutine(Crt(ExplorationStateID, DelayPostEngagedToExploration)));
        }
    }

    private IEnumerator Crt(string id, float delay)
    {
        // With no wait the coroutine reaches ChangeState before its first yield, so the state
        // changes during the StartCoroutine call itself.
        if(delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        AudioMusicController.ChangeState(id);
    }

    /// <summary>
    /// Only Engaged and Exploration have a starting music state; starting in any other state logs
    /// an error and leaves the music unchanged.
    /// </summary>
    private void UpdateByEngagementState(PlayerEngagementStateType state)
    {
        if(state == PlayerEngagementStateType.Engaged)
        {
            AudioMusicController.ChangeState(EngagementStateID);
        }
        else if(state == PlayerEngagementStateType.Exploration)
        {
            AudioMusicController.ChangeState(ExplorationStateID);
        }
        else
        {
            Debug.LogError("Unhandled state " + state);
        }
    }

    private void OnDestroy()
    {
        if(PlayerEngagementRuntimeManager.RawInstance != null)
        {
            PlayerEngagementRuntimeManager.Instance.OnStateChanged.RemoveListener(OnEngagementStateChangedListener);
        }

        if(Instance == this)
        {
            _instance = null;
        }
    }
}
