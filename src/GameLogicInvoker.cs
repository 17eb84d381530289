/*
 * Picks a starting game state from the active scene's name when no GameLogic exists or it has no
 * current state, then ends the invoker.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLogicInvoker : AbstractCallbackInvoker {

    bool _boot = true;

    protected override void ExecuteAction() {
        SetupStateByScene();
        End();
    }

    void SetupStateByScene() {
        if(AccountReferenceManager.RawInstance == null) {
            AccountReferenceManager.SetupInstance();
        }

        if(GameLogic.RawInstance == null || GameLogic.Instance.CurrentState==null) {
            // This is checked first. With UnregisteredScenesConsideredAsGameplayScene on, any
            // scene that is not lobby, menu or splash counts as gameplay, so the error branch
            // below is reached only when that flag is off.
            if(SceneDataManager.Instance.IsGameplayScene()) {
                SceneDataManager.Instance.GoToCustomScene(string.Empty);
            }
            else if(SceneDataManager.Instance.IsMenuScene()) {
                // _boot belongs to this invoker: its first menu setup shows the splash screen, and
                // later ones go straight to the menu.
                if(_boot) {
                    _boot = false;
                    GameLogic.Instance.ChangeState<GameStateSplashScreen>();
                }
                else {
                    GameLogic.Instance.ChangeState<GameStateMenu>();
                }
            }
            else if(SceneDataManager.Instance.IsLobbyScene()) {
                SceneDataManager.Instance.GoToCustomScene(typeof(GameStateLobby), string.Empty);
            }
            else if(SceneDataManager.Instance.IsSplashScene()) {
                GameLogic.Instance.ChangeState<GameStateSplashScreen>();
            }
            else {
                Debug.LogError("No game logic state set for this scene name " + SceneManager.GetActiveScene().name);
            }
        }
    }
}
