/*
 * UI hooks that start scene loads through SceneDataManager; going through a portal loads the
 * gameplay scene exactly as GoToGameplay does.
 */
using UnityEngine;

public class PlayingStateChangeBehaviour : MonoBehaviour {

    public void GoThroughPortal() {
        GoToGameplay();
    }

    public void GoReloadScene() {
        SceneDataManager.Instance.ReloadCurrentScene();
    }

    public void GoToGameplay() {
        SceneDataManager.Instance.GoToGameplayScene();
    }

    public void GoToLobby() {
        SceneDataManager.Instance.GoToLobbyScene();
    }
}
