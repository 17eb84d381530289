/*
 * Shows the defeat screen once every player is dead. On state start it writes the death count,
 * force-kills any player still alive, ends the run as a loss and starts a coroutine that slows
 * time along a curve, fires audio effects, fades the panel in, and finally freezes time and
 * selects the reload button. The buttons leave through SceneDataManager scene loads. When the
 * state ends into GameStateLoading, the panel stays visible until that state's
 * OnStartingFadeInDone event fires. Any other next state is logged and torn down at once.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameStateAllPlayersDead : GameState
{
    public GameObject ActiveObject;
    public GameObject RaycastBlocker;
    [HeaderAttribute("UI")]
    public CanvasGroup FadeCanvasGroup;
    public Text PlayerDeathText;
    public string PlayerDeathTextPrefix = "Player Death #";
    public Button ButtonReloadGameplayScene;
    public Button ButtonExitToLobby;
    public Button ButtonExitToMenu;

    public AnimationCurve BulletTimeCurve;
    [HeaderAttribute("Transition")]
    public float TimeBeforeFadeIn = 1f;
    public float TimeBeforeMutedSnapshot = 1.5f;
    public float FadeInTime = 1f;
    public AudioTransitionToSnapshotEffect MutedSnapshotEffect;
    public AudioTransitionToSnapshotEffect SnapshotEffect;
    public AudioClipPlayMusicEffect MusicEffect;

    /// <summary>
    /// One-shot flag. When set, the next activation shows the panel fully opaque at once, skipping
    /// the slow-motion, audio effects and fade, and the coroutine clears it after use.
    /// </summary>
    public bool SkipAnimationTime;

    /// <summary>
    /// Set when the state hands off to GameStateLoading. The loading state's fade-in event clears
    /// it and hides the panel only then.
    /// </summary>
    private bool _shouldDeactivateOnSceneChange;
    private Coroutine _activateTimeCoroutine;

    private void Awake()
    {
        if (ButtonReloadGameplayScene)
            ButtonReloadGameplayScene.onClick.AddListener(ReloadPlayScene);
        if (ButtonExitToLobby)
            ButtonExitToLobby.onClick.AddListener(GoToLobbyState);
        if (ButtonExitToMenu)
            ButtonExitToMenu.onClick.AddListener(GoToMainMenuState);
        
        // The panel starts hidden while the raycast blocker starts active. The blocker is switched
        // off only when the fade-in completes or on deactivation.
        ActiveObject.SetActive(false);
        RaycastBlocker.SetActive(true);
        // The subscription happens once in Awake, so a GameStateLoading must already be registered
        // with GameLogic when this object wakes.
        GameStateLoading loadingState = GameLogic.Instance.GetState<GameStateLoading>();
        loadingState.OnStartingFadeInDone.AddListener(OnStartingFadeInDoneListener);
    }

    private void OnStartingFadeInDoneListener()
    {
        if (_shouldDeactivateOnSceneChange)
        {
            _shouldDeactivateOnSceneChange = false;
            Deactivate();
        }
    }
    
    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);

        if (PlayerDeathText != null)
            PlayerDeathText.text = PlayerDeathTextPrefix + AccountReferenceManager.Instance.GlobalProgressionManager.Data.DeathCount;
        
        // Any player not yet in the Dead state is killed here, so the defeat screen always runs
        // with every active player dead.
        PlayerReferenceManager.Instance.ForeachActivePlayerInterface(pd =>
        {
            if (pd.SessionData.State != PlayerData.PlayerState.Dead)
            {
                PlayerReferenceManager.Instance.ForceKillPlayer(pd.PlayerID);
            }
        });

        // The handle is kept so OnStateEnd can stop the sequence if the state ends before the
        // sequence finishes.
        _activateTimeCoroutine = StartCoroutine(ActivateTimedCoroutine());
        RunManager.EndRun(RunManager.RunResult.Lose);
    }

    private IEnumerator ActivateTimedCoroutine()
    {
        if (SkipAnimationTime)
        {
            SkipAnimationTime = false;
            FadeCanvasGroup.alpha = 1f;
            ActiveObject.SetActive(true);
        }
        else
        {
            // The timer uses unscaled time because the loop itself changes Time.timeScale, and
            // scaled time would slow the timer along with the game.
            float startDeathTime = Time.unscaledTime;
            if (TimeBeforeFadeIn > 0f)
            {
                float percent = 0f;
                bool didMute = false;
                while (percent < 1f)
                {
                    float timeSinceStart = Time.unscaledTime - startDeathTime;
                    // The mute fires at most once, on the first frame after
                    // TimeBeforeMutedSnapshot seconds. With the defaults (1 and 1.5) the loop
                    // exits at 1 second, before that threshold, so the mute only fires here when
                    // TimeBeforeMutedSnapshot is below TimeBeforeFadeIn.
                    if (MutedSnapshotEffect && !didMute && timeSinceStart > TimeBeforeMutedSnapshot)
                    {
                        didMute = true;
                        MutedSnapshotEffect.Trigger(gameObject);
                    }

                    // Progress is the elapsed time over the lead-in. With TimeBeforeFadeIn 1 and
                    // 0.25 s elapsed, percent is 0.25 and timeScale becomes the curve's value
                    // there, clamped to 0..1. The last frame evaluates at or just past 1.
                    percent = timeSinceStart / TimeBeforeFadeIn;
                    Time.timeScale = Mathf.Clamp01(BulletTimeCurve.Evaluate(percent));
                    yield return null;
                }
            }
            else
            {
                // With no lead-in time, the mute fires immediately and time jumps straight to the
                // curve's end value.
                if (MutedSnapshotEffect)
                    MutedSnapshotEffect.Trigger(gameObject);
                Time.timeScale = Mathf.Clamp01(BulletTimeCurve.Evaluate(1f));
            }

            if (SnapshotEffect)
                SnapshotEffect.Trigger(gameObject);
            if (MusicEffect)
                MusicEffect.Trigger(gameObject);

            // Alpha is reset before the object is shown, so the panel does not appear at a
            // leftover alpha.
            FadeCanvasGroup.alpha = 0f;
            ActiveObject.SetActive(true);
            float startFadeInTime = Time.unscaledTime;
            // The panel stays non-interactable for the whole fade, so its buttons cannot be
            // pressed until the fade ends.
            FadeCanvasGroup.interactable = false;
            if (FadeInTime > 0f)
            {
                float factor = 0f;
                while (factor < 1f)
                {
                    factor = (Time.unscaledTime - startFadeInTime) / FadeInTime;
                    FadeCanvasGroup.alpha = factor;
                    yield return null;
                }
            }
            else
            {
                FadeCanvasGroup.alpha = 1f;
            }
        }
        // Both paths converge here. The panel becomes interactive, the blocker drops, and the game
        // stays frozen at timeScale 0 until the state ends.
        FadeCanvasGroup.interactable = true;
        RaycastBlocker.SetActive(false);
        Time.timeScale = 0f;

        // Selecting the reload button gives controller navigation a starting point, and
        // OnSelect(null) applies its selected look right away.
        EventSystem.current.SetSelectedGameObject(ButtonReloadGameplayScene.gameObject);
        ButtonReloadGameplayScene.OnSelect(null);
    }

    /// <summary>
    /// This is reached only through the loading-state listener after a hand-off to
    /// GameStateLoading.
    /// </summary>
    private void Deactivate()
    {
        ActiveObject.SetActive(false);
        RaycastBlocker.SetActive(false);
    }
    
    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);
        
        // Stopping the coroutine keeps it from showing the panel or setting timeScale to 0 after
        // the state has ended.
        if (_activateTimeCoroutine != null)
            StopCoroutine(_activateTimeCoroutine);
        
        // A hand-off to loading defers hiding. The listener registered in Awake hides the panel
        // once loading's starting fade-in is done.
        if (nextState is GameStateLoading)
        {
            _shouldDeactivateOnSceneChange = true;
        }
        else
        {
            // Any other next state restores normal time and hides the panel and blocker
            // immediately.
            Debug.LogError("Unexpected next game state " + nextState.GetType() + " from GameStateAllPlayersDead");
            Time.timeScale = 1f;
            ActiveObject.SetActive(false);
            RaycastBlocker.SetActive(false);
        }
    }
    
    private void ReloadPlayScene()
    {
        SceneDataManager.Instance.ReloadCurrentScene();
    }

    private void GoToLobbyState()
    {
        SceneDataManager.Instance.GoToLobbyScene();
    }
    

    private void GoToMainMenuState()
    {
        SceneDataManager.Instance.GoToMenuScene();
    }
}
