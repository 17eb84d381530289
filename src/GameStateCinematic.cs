/*
 * Plays a full-screen cinematic as a game state, with time frozen throughout. It chains callbacks
 * and real-time waits: screen fade-in, optional hold, fade-out, then movie setup. Once the player
 * is ready, it plays the movie, audio and subtitles, waits for the movie's duration, and runs a
 * closing fade-in, hold and fade-out. It then returns to the previous state or an override.
 * Callers set the data through ShowCinematic before the state starts. Missing data, no movie
 * player, an invalid path or a fade in progress makes the state exit on the next frame. Skip input
 * ends the movie early through EndCinematic.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class GameStateCinematic : GameState
{
    [HeaderAttribute("GameStateStoryDialog")]
    public GameObject ActiveObject;

    public Transform MoviePlayerTransformRoot;
    
    [HeaderAttribute("Our Managers")]
    public CinematicSkipManager SkipManager;
    public SubtitlePlayer SubtitlePlayerManager;
    public AbstractMoviePlayer MoviePlayerManager;

    [HeaderAttribute("Unity Components")]
    public AudioSource AudioSource;
    
    [HeaderAttribute("Fade Times")]
    public float OverrideTimeStartFadeIn = -1f;
    public float OverrideTimeStartHold = 0f;
    public float OverrideTimeStartFadeOut = -1f;
    public float OverrideTimeEndFadeIn = -1f;
    public float OverrideTimeEndFadeInInterrupted = -1f;
    public float OverrideTimeEndHold = 0f;
    public float OverrideTimeEndFadeOut = -1f;

    [HeaderAttribute("Runtime")]
    public AbstractMachineState OverrideNextGameState;
    /// <summary>
    /// This is invoked on every exit through ExitState, including next-frame early exits, and it is
    /// not cleared afterwards.
    /// </summary>
    public Action CallbackBeforeStateExit;

    private AbstractMachineState _lastState;
    public AbstractMachineState LastState => _lastState;
    public CinematicData PreSetCinematicDataToShow; // Set up inside previous states
    /// <summary>
    /// Gates skip-input polling in StateUpdate to the span from playback start until StopCinematic.
    /// </summary>
    public bool ShouldUpdateInputSkipManager = false;
    
    /// <summary>
    /// This is reset on each state start and set only just before CinematicEnd exits. Early exits
    /// through NextFrame leave it false, so OnStateEnd runs its teardown branch for those too.
    /// </summary>
    public bool DidChangeStateComeFromInside = false;
    /// <summary>
    /// The handle is non-null only while the duration wait runs. EndCinematic checks it, so a
    /// second skip after the first is logged instead of ending twice.
    /// </summary>
    private Coroutine _movieEndRoutine;

    private void Awake()
    {
        ActiveObject.SetActive(false);
        // Without a platform prefab, MoviePlayerManager keeps its serialized value, and
        // OnStateStart exits early if that value is null.
        AbstractMoviePlayer prefabForCurrentPlatform = 
            MoviePlayerDataManager.Instance.GetMoviePlayerPrefabForCurrentPlatform();
        if (prefabForCurrentPlatform != null)
        {
            AbstractMoviePlayer instantiatedPlayer = 
                Instantiate(prefabForCurrentPlatform, Vector3.zero, Quaternion.identity, MoviePlayerTransformRoot);
            MoviePlayerManager = instantiatedPlayer.GetComponent<AbstractMoviePlayer>(); 
        }
    }

    public override void OnStateStart(AbstractMachineState lastState)
    {
        // A controller-disconnect pause is not remembered as the return target, so returning from
        // it keeps the original predecessor.
        if (!(lastState is GameStateControllerDisconnected))
            _lastState = lastState;
        base.OnStateStart(lastState);
        // Because time is frozen for the whole cinematic, every wait below uses
        // WaitForSecondsRealtime.
        Time.timeScale = 0f;
        DidChangeStateComeFromInside = false;
        if (PreSetCinematicDataToShow == null)
        {
            Debug.LogError("PreSetCinematicDataToShow is null, exiting state!", gameObject);
            // The exit is delayed one frame, so ChangeState is called after this OnStateStart has
            // returned rather than from inside it.
            StartCoroutine("NextFrame");
            return;
        }
        else if (!MoviePlayerManager || !MoviePlayerManager.IsMoviePathValid(PreSetCinematicDataToShow))
        {
            if (!MoviePlayerManager)
                Debug.LogError("HARMLESS FALLBACK: MoviePlayerManager is null for this platform, returning");
            else
            { 
                Debug.LogError("Invalid movie path, exiting state!", gameObject);
            }
            StartCoroutine("NextFrame");
            return;
        }
        // Only a settled fade can start the sequence. Invisible fades in first, Visible continues
        // at once, and any in-between state aborts on the next frame.
        switch (ScreenFadeManager.Instance.CurrentFadeState)
        {
            case ScreenFadeManager.FadeState.Invisible:
                ScreenFadeManager.Instance.FadeIn(OverrideTimeStartFadeIn,StartingFadeInDone);
                break;
            case ScreenFadeManager.FadeState.Visible:
                StartingFadeInDone();
                break;
            default:
                Debug.LogError("Error - cinematic triggered at the fadin time");
                StartCoroutine("NextFrame");
                break;
        }
    }

    private IEnumerator NextFrame()
    {
        yield return null;
        ExitState();
    }

    private void ExitState()
    {
        if (CallbackBeforeStateExit != null)
            CallbackBeforeStateExit.Invoke();
        
        // The override wins over the previous state and is cleared, so it applies to one exit
        // only.
        AbstractMachineState nextState = (OverrideNextGameState != null) ? OverrideNextGameState : _lastState;
        OverrideNextGameState = null;
        GameLogic.Instance.ChangeState(nextState);
    }
    
    private void StartingFadeInDone()
    {
        // The cinematic root is shown while the screen is covered, and the following fade-out
        // reveals it.
        ActiveObject.SetActive(true);
        if (OverrideTimeStartHold > 0f)
        {
            StartCoroutine(Hold(OverrideTimeStartHold, StartingHoldDone));
        }
        else
        {
            StartingHoldDone();
        }
    }

    private IEnumerator Hold(float time, Action callback)
    {
        yield return new WaitForSecondsRealtime(time);
        callback();
    }
    
    private void StartingHoldDone()
    {
        ScreenFadeManager.Instance.FadeOut(OverrideTimeStartFadeOut, StartingFadeOutDone);
    }

    private void StartingFadeOutDone()
    {
        // Playback waits until the movie player reports ready through MovieReadyCallback.
        MoviePlayerManager.Setup(PreSetCinematicDataToShow, MovieReadyCallback);
    }

    private void MovieReadyCallback()
    {
        if (PreSetCinematicDataToShow.IsSkippable)
        {
            SkipManager.StartTracking(EndCinematic);
        }

        AudioClipPlayData acpd = PreSetCinematicDataToShow.ACPD;
        if (acpd)
        {
            acpd.PlayClip(AudioSource);
        }

        MoviePlayerManager.Play(PreSetCinematicDataToShow);
        // The end of the movie is timed from the data's MovieDuration in real seconds, not from
        // the player.
        _movieEndRoutine = StartCoroutine(WaitCRT(PreSetCinematicDataToShow.MovieDuration));
        SubtitlePlayerManager.Play(PreSetCinematicDataToShow.SubtitleData);
        // Skip polling begins only after the movie, audio and subtitles have all started.
        ShouldUpdateInputSkipManager = true;
    }
    
    public override void StateUpdate()
    {
        base.StateUpdate();
        if (ShouldUpdateInputSkipManager && PreSetCinematicDataToShow != null && PreSetCinematicDataToShow.IsSkippable)
        {
            SkipManager.CustomUpdate();
        }
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);

        if (!DidChangeStateComeFromInside)
        {
            // Stops the sequence's coroutines and tears down whatever stage it had reached, since
            // they would otherwise end a cinematic that is no longer shown.
            Debug.LogError("External change state from game state cinematic!", gameObject);
            StopAllCoroutines();
            ScreenFadeManager.Instance.StopFading(false);
            if (MoviePlayerManager != null)
            {
                MoviePlayerManager.Stop();
            }
            AudioSource.Stop();
            SubtitlePlayerManager.Stop();
            ActiveObject.SetActive(false);
        }
        // The player is cleared and the data dropped on every exit, so each ShowCinematic call
        // must supply fresh data.
        if (MoviePlayerManager != null)
        {
            MoviePlayerManager.Clear();
        }
        PreSetCinematicDataToShow = null;
        
        // Normal time is restored on every exit, matching the freeze applied in OnStateStart.
        Time.timeScale = 1f;
    }

    private IEnumerator WaitCRT(float duration)
    {
        yield return new WaitForSecondsRealtime(duration);
        // The handle is cleared before StopCinematic, so a later EndCinematic finds nothing to
        // stop.
        _movieEndRoutine = null;
        StopCinematic(false);
    }

    public void EndCinematic()
    {
        // The call acts only while the duration wait is running. Before playback or after the wait
        // has fired, it is logged and ignored.
        if (_movieEndRoutine != null)
        {
            StopCoroutine(_movieEndRoutine);
            _movieEndRoutine = null;
            StopCinematic(true);
        }
        else
            Debug.LogError("EndCinematic - nothing to stop", gameObject);
    }

    private void StopCinematic(bool interrupted)
    {
        ShouldUpdateInputSkipManager = false;
        // This reads PreSetCinematicDataToShow, so StopCinematic must run while the data is still
        // set.
        if (PreSetCinematicDataToShow.IsSkippable)
        {
            SkipManager.StopTracking();
        }
        StartCoroutine(CinematicEnd(interrupted));
    }
    
    private IEnumerator CinematicEnd(bool interrupted)
    {
        if (interrupted)
        {
            ScreenFadeManager.Instance.FadeIn(OverrideTimeEndFadeInInterrupted, null);
            // The wait mirrors the fade time; a negative override fades, and waits, for the
            // fade manager's default time.
            yield return new WaitForSecondsRealtime(OverrideTimeEndFadeInInterrupted < 0 ? ScreenFadeManager.Instance.DefaultFadeTime : OverrideTimeEndFadeInInterrupted);
        }
        else
        {
            ScreenFadeManager.Instance.FadeIn(OverrideTimeEndFadeIn, null);
            yield return new WaitForSecondsRealtime(OverrideTimeEndFadeIn < 0 ? ScreenFadeManager.Instance.DefaultFadeTime : OverrideTimeEndFadeIn);
        }
        // Media stops and the root hides while the screen is covered, then an optional hold and
        // the fade-out reveal the game. With OverrideTimeEndFadeOut at -1 and a DefaultFadeTime of
        // 0.5, the final wait is 0.5 s.
        MoviePlayerManager.Stop();
        AudioSource.Stop();
        SubtitlePlayerManager.Stop();
        ActiveObject.SetActive(false);
        
        if (OverrideTimeEndHold > 0)
        {
            yield return new WaitForSecondsRealtime(OverrideTimeEndHold);
        }
        
        ScreenFadeManager.Instance.FadeOut(OverrideTimeEndFadeOut, null);
        yield return new WaitForSecondsRealtime(OverrideTimeEndFadeOut < 0 ? ScreenFadeManager.Instance.DefaultFadeTime : OverrideTimeEndFadeOut);
        
        // The flag is set just before leaving, so OnStateEnd skips the external-teardown branch.
        DidChangeStateComeFromInside = true;
        ExitState();
    }

    // Called BEFORE state start!
    public void ShowCinematic(CinematicData cinematicData)
    {
        // A request made while already in this state is refused and logged, so a playing
        // cinematic's data is never replaced mid-sequence.
        if (GameLogic.Instance.CurrentState != this)
        {
            PreSetCinematicDataToShow = cinematicData;
            GameLogic.Instance.ChangeState(this);
        }
        else
        {
            Debug.LogError("Denying to show dialog data \"" + cinematicData.name + "\" - already in dialog state");
        }
    }
}
