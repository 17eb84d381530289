/*
 * UI hooks that forward to the current state as a GameStateLobby. Each hook must only be called
 * while that is the current state, because the cast otherwise yields null.
 */
using UnityEngine;

public class LobbyStateChangeBehaviour : MonoBehaviour {

    public string CustomSceneName = string.Empty;

    public void GoToCustomScene() {
        (GameLogic.Instance.CurrentState as GameStateLobby).GoToCustomScene(CustomSceneName);
    }

    public void GoToTutorialScene() {
        (GameLogic.Instance.CurrentState as GameStateLobby).GoToTutorialScene();
    }

    public void GoToGameplay() {
        (GameLogic.Instance.CurrentState as GameStateLobby).GoToGameplayState();
    }

    public void Quit() {
        (GameLogic.Instance.CurrentState as GameStateLobby).GoToMainMenuState();
    }
}
