/*
 * Shows the win screen once a run is won. OnStateStart sets the title, ends the run as a win, and
 * starts a coroutine. That coroutine waits TimeBeforeFadeIn, fades the panel in over FadeInTime,
 * then unblocks input, freezes time and selects Continue. Continue goes to the lobby scene and the
 * exit button to the menu scene. When the state is left for GameStateLoading, the panel stays
 * visible until that state's starting fade-in is done, then hides.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameStateWin : PlayerBackableGameState
{
    public GameObject ActiveObject;

    public Text TitleText;

    public Button ButtonContinue;

    public Button ButtonExitToMenu;

    public GameObject RaycastBlocker;

    public CanvasGroup FadeCanvasGroup;

    // To help fade-ins
    public float TimeBeforeFadeIn = 1f;

    public float FadeInTime = 1f;

    /// <summary>
    /// Set when leaving for GameStateLoading. The loading fade-in listener clears it and hides the
    /// UI.
    /// </summary>
    bool _shouldDeactivateOnSceneChange;

    Coroutine _activateTimeCoroutine;

    IEnumerator ActivateTimedCoroutine()
    {
        // This wait uses scaled time, so it needs a timeScale above 0; time is only frozen at the
        // end of this coroutine.
        yield return new WaitForSeconds(TimeBeforeFadeIn);

        FadeCanvasGroup.alpha = 0f;
        ActiveObject.SetActive(true);

        float startFadeInTime = Time.time;
        // The panel cannot be interacted with until it is fully visible.
        FadeCanvasGroup.interactable = false;

        float factor = 0f;
        while (factor < 1f)
        {
            // The factor is elapsed time divided by FadeInTime. With FadeInTime 1, half a second
            // in gives an alpha of 0.5, and the loop ends once the factor reaches 1.
            factor = (Time.time - startFadeInTime) / FadeInTime;
            FadeCanvasGroup.alpha = factor;
            yield return null;
        }

        FadeCanvasGroup.interactable = true;
        RaycastBlocker.SetActive(false);

        // Gameplay is frozen only after the fade, because the fade itself relies on Time.time
        // advancing.
        Time.timeScale = 0;
        EventSystem.current.SetSelectedGameObject(ButtonContinue.gameObject);
    }

    void Awake()
    {
        ButtonContinue.onClick.AddListener(Continue);
        ButtonExitToMenu.onClick.AddListener(ExitToMenu);

        ActiveObject.SetActive(false);

        // Subscribe events
        GameStateLoading gameStateLoading = GameLogic.Instance.GetState<GameStateLoading>();
        // Subscribed once in Awake, so the listener fires on every loading fade-in. The flag makes
        // it hide the panel only right after this state was left.
        gameStateLoading.OnStartingFadeInDone.AddListener(OnStartingFadeInDoneListener);
    }

    private void OnStartingFadeInDoneListener()
    {
        if (_shouldDeactivateOnSceneChange)
        {
            _shouldDeactivateOnSceneChange = false;
            Deactivate();
        }
    }

    void Deactivate()
    {
        ActiveObject.SetActive(false);
    }

    protected override void Back()
    {
        // No-op
    }

    void Continue()
    {
        SceneDataManager.Instance.GoToLobbyScene();
    }

    void ExitToMenu()
    {
        SceneDataManager.Instance.GoToMenuScene();
    }

    void ReturnBack()
    {
        SceneDataManager.Instance.GoToMenuScene();
    }

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);

        TitleText.text = GalaxyProgressDataManager.Instance.WinGameTitleText;
        _activateTimeCoroutine = StartCoroutine(ActivateTimedCoroutine());
        
        RunManager.EndRun(RunManager.RunResult.Win);
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);

        if (_activateTimeCoroutine != null)
        {
            // Stops a fade that is still in progress if the state ends early.
            StopCoroutine(_activateTimeCoroutine);
        }

        // If we are going to other scene, hide the ui once the loading fade-in is done
        if (nextState is GameStateLoading)
        {
            _shouldDeactivateOnSceneChange = true;
            return;
        }
        else
        {
            // Any next state other than loading hides the UI at once and logs an error.
            Debug.LogError("Unexpected next game state " + (nextState).GetType() + " from GameStateAllPlayersDead");
            ActiveObject.SetActive(false);
            return;
        }
    }
}
