/*
 * Resources-loaded asset that names the splash, menu, lobby and gameplay scenes and tells which
 * kind is active by comparing the active scene's name. It starts every scene change by handing a
 * target state type and a scene name to GameLogic's loading state. The first Instance access
 * fetches that loading state, which can itself create GameLogic.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

[CreateAssetMenu(menuName = "Manager/SceneDataManager", fileName = "SceneDataManager")]
public class SceneDataManager : ScriptableObject {

    public static string ResourcePath = "SceneDataManager";

    #region Instance
    private static SceneDataManager _instance;

    /// <summary>
    /// Kept out of the asset; it is set only by Initialize.
    /// </summary>
    [NonSerialized]
    private GameStateLoading _loadingGameState;
    
    public static SceneDataManager Instance {
        get {
            if(_instance==null) {
                LoadInstance();
            }
            if(_instance == null) {
                Debug.LogWarning("Instance is null");
            }
            return _instance;
        }
    }

    private static void LoadInstance() {
        _instance = (SceneDataManager)Resources.Load(ResourcePath);
        _instance.Initialize();
    }
    #endregion

    void Initialize() {
        _loadingGameState = GameLogic.Instance.GetState <GameStateLoading>();
    }

    public string SplashSceneName = "SplashScene";
    public string MainMenuSceneName = "MainMenuScene";
    public string LobbySceneName = "LobbyScene";
    public string GameplaySceneName = "GameplayScene";

    public bool UnregisteredScenesConsideredAsGameplayScene = true;

    public string CurrentSceneName { get { return SceneManager.GetActiveScene().name; } }

    /// <summary>
    /// Uses an exact, case-sensitive comparison with the active scene's name.
    /// </summary>
    public bool IsSceneActive(string sceneName) {
        return CurrentSceneName.Equals(sceneName);
    }

    public bool IsSplashScene() {
        return IsSceneActive(SplashSceneName);
    }
    public bool IsMenuScene() {
        return IsSceneActive(MainMenuSceneName);
    }
    public bool IsLobbyScene() {
        return IsSceneActive(LobbySceneName);
    }
    public bool IsTrueGameplayScene() {
        return IsSceneActive(GameplaySceneName);
    }

    /// <summary>
    /// With the flag on, any scene not named as lobby, menu or splash counts as gameplay, so an
    /// active scene called TestArena returns true. IsTrueGameplayScene ignores the flag.
    /// </summary>
    public bool IsGameplayScene() {
        if(UnregisteredScenesConsideredAsGameplayScene) {
            return IsSceneActive(GameplaySceneName) || !(IsLobbyScene() || IsMenuScene() || IsSplashScene());  
        }
        return IsSceneActive(GameplaySceneName);
    }

    public void GoToMenuScene() {
        _loadingGameState.ExternalSetupForNextSceneState(typeof(GameStateMenu), MainMenuSceneName);
    }

    public void GoToLobbyScene() {
        _loadingGameState.ExternalSetupForNextSceneState(typeof(GameStateLobby), LobbySceneName);
    }

    public void GoToGameplayScene() {
        _loadingGameState.ExternalSetupForNextSceneState(typeof(GameStatePlaying), GameplaySceneName);
    }

    /// <summary>
    /// Has the same target as GoToGameplayScene; only the GoToTutorial flag on the loading state
    /// differs.
    /// </summary>
    public void GoToTutorialScene() {
        _loadingGameState.GoToTutorial = true;
        _loadingGameState.ExternalSetupForNextSceneState(typeof(GameStatePlaying), GameplaySceneName);
    }

    public void GoToCustomScene(Type stateType, string sceneName) {
        _loadingGameState.ExternalSetupForNextSceneState(stateType, sceneName);
    }

    /// <summary>
    /// The one-argument form always targets GameStatePlaying.
    /// </summary>
    public void GoToCustomScene(string sceneName) {
        _loadingGameState.ExternalSetupForNextSceneState(typeof(GameStatePlaying), sceneName);
    }

    /// <summary>
    /// Reloads whichever scene is active, but always targets GameStatePlaying, whatever state was
    /// running.
    /// </summary>
    public void ReloadCurrentScene() {
        _loadingGameState.ExternalSetupForNextSceneState(typeof(GameStatePlaying), CurrentSceneName);
    }
}
