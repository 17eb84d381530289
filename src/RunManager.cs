/*
 * Holds the static run state and raises events as a run starts, pauses, resumes and ends, keeping
 * statistics tracking in step with each change. StartRun creates a persistent host object on first
 * use so that quitting the application can end the run with ApplicationQuit. Start and end calls
 * made out of turn only log a warning.
 */
using UnityEngine;

public class RunManager : MonoBehaviour
{
    [System.Serializable]
    public enum RunResult
    {
        Win,
        Lose,
        Quit,
        ApplicationQuit
    }

    public static bool IsInRun = false;
    public static bool IsPaused = false;

    public static SafeEvent OnRunStarted = new SafeEvent();
    public static SafeEvent<bool> OnRunPaused = new SafeEvent<bool>();
    public static SafeEvent<RunResult> OnRunEnded = new SafeEvent<RunResult>();

    /// <summary>
    /// Host object, created once and kept across scene loads, used as the target of the quit
    /// listener.
    /// </summary>
    private static RunManager _instance;

    private void OnApplicationQuitListener()
    {
        EndRun(RunResult.ApplicationQuit);
    }

    public static void StartRun()
    {
        if (IsInRun)
        {
            Debug.LogWarning("Trying to start a run while one is already in progress!");
            return;
        }

        if (_instance == null)
        {
            GameObject go = new GameObject("RunManager");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<RunManager>();
        }

        // A leftover pause is cleared and announced before the start event, so listeners see the
        // unpause first.
        if (IsPaused)
        {
            IsPaused = false;
            OnRunPaused.Invoke(IsPaused);
        }

        IsInRun = true;
        Debug.Log("Is in run = true");
        OnRunStarted.Invoke();

        // Start statistics tracking
        StatisticsTrackingManager.Instance.StartRunTracking();

        // Quitting while in a run ends it with ApplicationQuit; a quit after the run has ended
        // only logs a warning.
        ApplicationManager.Instance.OnApplicationQuitEvent.AddListener(_instance.OnApplicationQuitListener);
    }

    public static void SetRunPause(bool value)
    {
        // Ignored outside a run or when the state would not change, so the events and tracking
        // calls fire only on real transitions.
        if (IsInRun && IsPaused != value)
        {
            IsPaused = value;

            OnRunPaused.Invoke(IsPaused);
            
            // Pause or resume statistics tracking
            if (IsPaused)
            {
                StatisticsTrackingManager.Instance.StopRunTracking(false);
            }
            else
            {
                StatisticsTrackingManager.Instance.ResumeRunTracking();
            }
        }
    }

    public static void EndRun(RunResult result)
    {
        if (!IsInRun)
        {
            Debug.LogWarning("Trying to end a run while none is in progress!");
            return;
        }

        // The unpause is announced before the end event.
        if (IsPaused)
        {
            IsPaused = false;
            OnRunPaused.Invoke(IsPaused);
        }

        IsInRun = false;
        Debug.Log("Is in run = false");
        OnRunEnded.Invoke(result);

        StatisticsTrackingManager.Instance.EndRunTracking();
    }
}
