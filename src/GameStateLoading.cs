/*
 * Runs a scene transition as a game state. ExternalSetupForNextSceneState stores the target state
 * type and scene name, then changes to this state. Starting the state freezes time, fades, shows
 * the loading panel and loads the scene asynchronously. The scene-changed listener then hands off
 * to a coroutine that prepares managers, generates the galaxy, spawns players and waits for
 * pathfinding. A last fade ends in a cinematic, a story dialog or the target state. Each step
 * starts the next through a fade callback, a coroutine or a Unity event, and all of them read the
 * same private target fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvaren.Data.LM;
using Belvaren.Data.Revival;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameStateLoading : GameState
{
	#region Fields & Properties

	[Header("Loading - UI")]
	public Slider LoadingProgressSlider;
	public Text LoadingProgressPercentageText;
	public Text LoadingProgressActivityText;
	public Text TooltipText;
	private const string Percentage = "%";
	public GameObject ActiveObject;

	/// <summary>
	/// Target state for the current transition; compared with GameStateLobby and GameStatePlaying
	/// to choose which setup steps run, and passed to ChangeState at the end.
	/// </summary>
	private System.Type _newGameStateType;
	/// <summary>
	/// When this equals string.Empty no scene is loaded and preparation runs on the current scene;
	/// FinishFadeOutEndLoading sets it back to empty after each transition.
	/// </summary>
	private string _newSceneName;

	/// <summary>
	/// State active when loading began; GenerationCoroutine uses it to decide whether galaxy
	/// progress resets, advances or is kept.
	/// </summary>
	private AbstractMachineState _lastGameState;

	/// <summary>
	/// Filled by OnSceneChangedListener, passed to OnSceneChangedEvent in FinishFadeOutEndLoading,
	/// then replaced with default Scene values.
	/// </summary>
	private Scene _oldScene;
	private Scene _newScene;

	public SafeEvent<Scene, Scene> OnSceneChangedEvent =
		new SafeEvent<Scene, Scene>();

	[Header("Screen Fade Properties")] public float FadeInTime = 0.5f;

	public float FadeOutTime = 0.5f;
	/// <summary>
	/// One-shot override: PrepareOldOrCurrentScene uses it for the next first fade only and clears
	/// the flag.
	/// </summary>
	private float _overrideFadeInTime = -1;
	private bool _shouldOverrideFadeInTime = false;

	[Header("Prewarm Manager")] public PrewarmTexturesManager PrewarmTexturesManager;

	public string PlayerWeaponDefinitionGroupID;
	public int PrepoolBulletCount;
	[Header("Prepool")] public bool DoPrepoolPlayerBullets = true;

	[Header("Generation Override")] public bool OverrideSkipBackgroundGeneration = false;
	public bool OverrideSkipGameplayGeneration = false;

	[Header("Cinematic Data")] public CinematicData StartingCinematic;
	public CinematicData RedFinalEntranceCinematic;
	[Header("Runtime Override")] public bool GoToTutorial = false;
	/// <summary>
	/// Pool of tooltip indices not yet shown; each draw removes one, and an empty pool is refilled
	/// from the current tooltip line count.
	/// </summary>
	public List<int> TooltipTextIndices = new List<int>();

	public string DefaultLoadingActivityText = "Loading galaxies, and beautiful planets.";
	public string LoadingSceneActivityText = "Loading Scene...";
	public string GeneratingBackgroundActivityText = "Generating Background...";
	public string GeneratingGameplayActivityText = "Generating Gameplay...";
	public string FinalizingSceneActivityText = "Finalizing Scene";

	/// <summary>
	/// When set, replaces the default death transition once and is then cleared.
	/// </summary>
	public Action OverrideAllPlayersDied = null;
	private void SetLoadingActivityText(string text)
	{
		LoadingProgressActivityText.text = text;
	}
	
	private void SetLoadingProgress(float progress)
	{
		// Progress is a 0..1 fraction; 0.456 becomes "45.60%".
		LoadingProgressPercentageText.text = (progress * 100).ToString("0.00") + Percentage;
		LoadingProgressSlider.value = progress;
	}

	/// <summary>
	/// Completion flag shared by both generation coroutines; each sets it false, starts its
	/// generator and waits for GenerationContinueFlagCallback. They run one after the other, so
	/// they never share it at the same time.
	/// </summary>
	private bool _canContinue;
	private string _lastSceneName = string.Empty;
	/// <summary>
	/// Set false just before PathfindingGridManager.MoveCenter and true by
	/// PathfindingUpdateDoneCallback; GenerationCoroutine polls it every frame.
	/// </summary>
	private bool _pathfindingUpdateIsDone = true;

	public System.Type  NewGameStateType{get { return _newGameStateType; }}
	public string       LastSceneName   {get { return _lastSceneName; }  }
	#endregion

	/// <summary>
	/// Recursive typeof() condition, type with care.
	/// </summary>
	public static bool CameFromOrIsLoading(AbstractMachineState state)
	{
		if (state == null)
			return false;

		return CameFromOrIsLoadingInternal(state);
	}

	/// <summary>
	/// Visited set for the walk through LastState links. A state seen twice ends the walk with
	/// false, so a cycle cannot recurse forever. Every return path clears it, leaving it empty
	/// between calls.
	/// </summary>
	private static HashSet<AbstractMachineState> _cameStates = new HashSet<AbstractMachineState>();
	/// <summary>
	/// Walks back through cinematic, story dialog, controller-disconnected and dialog states to
	/// whatever lies under them. Example: a dialog over a cinematic over a loading state returns
	/// true, while a dialog over a playing state returns false.
	/// </summary>
	private static bool CameFromOrIsLoadingInternal(AbstractMachineState state)
	{
		if (state == null)
		{
			_cameStates.Clear();
			return false;
		}

		if (_cameStates.Contains(state))
		{
			_cameStates.Clear();
			return false;
		}

		_cameStates.Add(state);

		if (state is GameStateLoading)
		{
			_cameStates.Clear();
			return true;
		}

		if (state is GameStateCinematic)
		{
			var cinState = state as GameStateCinematic;
			return CameFromOrIsLoadingInternal(cinState.LastState);
		}

		if (state is GameStateStoryDialog)
		{
			var stState = state as GameStateStoryDialog;
			return CameFromOrIsLoadingInternal(stState.LastState);
		}

		if (state is GameStateControllerDisconnected)
		{
			var ctState = state as GameStateControllerDisconnected;
			return CameFromOrIsLoadingInternal(ctState.LastState);
		}

		if (state is GameStateDialog)
		{
			var ctState = state as GameStateDialog;
			return CameFromOrIsLoadingInternal(ctState.LastState);
		}

		_cameStates.Clear();
		return false;
	}

	private void Awake()
	{
		SetLoadingProgress(0);
		ActiveObject.SetActive(false);

		// Subscribed for the component's whole lifetime; the listener ignores scene changes whose
		// new scene is not the one being loaded.
		SceneManager.activeSceneChanged += OnSceneChangedListener;
	}

	#region AbstractStateFunctions

	public override void Initialize(AbstractStateContainer container)
	{
		base.Initialize(container);

		PlayerReferenceManager.Instance.OnAllPlayersDied.AddListener(OnAllPlayersDied);
	}

	private void OnAllPlayersDied()
	{
		// Death events are acted on only while the current state is GameStatePlaying.
		if (GameLogic.Instance.CurrentState is GameStatePlaying)
		{
			if (OverrideAllPlayersDied == null)
				OnAllPlayersDied(false);
			else
			{
				OverrideAllPlayersDied();
				OverrideAllPlayersDied = null;
			}
		}
	}

	public void OnAllPlayersDied(bool instantly)
	{
		GameStateAllPlayersDead allPlayersDied = GameLogic.Instance.GetState<GameStateAllPlayersDead>();
		// Passing true tells the dead state to skip its animation time.
		allPlayersDied.SkipAnimationTime = instantly;

		GameLogic.Instance.ChangeState(allPlayersDied);
	}

	public void ExternalSetupForNextSceneState(System.Type newGameStateType, string newSceneName)
	{
		// Saved player data survives only for lobby-to-gameplay and gameplay-to-gameplay
		// transitions; any other transition clears the saves.
		if ((GameLogic.Instance.CurrentState is GameStateLobby || GameLogic.Instance.CurrentState is GameStatePlaying)
			&& newGameStateType == typeof (GameStatePlaying))
		{
			PlayerReferenceManager.Instance.SaveAllPlayers();
		}
		else
		{
			PlayerReferenceManager.Instance.ClearSaves();
		}

		// Read before the change, so LastSceneName reports the scene being left.
		_lastSceneName = SceneManager.GetActiveScene().name;

		_newGameStateType = newGameStateType;
		_newSceneName = newSceneName;
		// Target fields are set before this call because entering the state starts the fade chain
		// that reads them.
		GameLogic.Instance.ChangeState(this);
	}

	public override void OnStateStart(AbstractMachineState lastState)
	{
		base.OnStateStart(lastState);

		_lastGameState = lastState;

		PrepareOldOrCurrentScene();
	}

	public void SetOverrideFadeInTime(float overrideFadeInTime)
	{
		_shouldOverrideFadeInTime = true;
		_overrideFadeInTime = overrideFadeInTime;
	}

	public SafeEvent OnStartingFadeInDone = new SafeEvent();

	private void PrepareOldOrCurrentScene()
	{
		// Time stays frozen through the whole load; FinishFadeOutEndLoading restores it unless a
		// cinematic follows.
		Time.timeScale = 0;

		AudioRuntimeManager.Instance.StopAllAudioSources();

		SetLoadingProgress(0);
		SetLoadingActivityText(DefaultLoadingActivityText);

		float fadeInTime = FadeInTime;
		if (_shouldOverrideFadeInTime)
		{
			_shouldOverrideFadeInTime = false;
			fadeInTime = _overrideFadeInTime;
		}

		// FinishFadeInStartLoading runs when this fade completes.
		ScreenFadeManager.Instance.FadeIn(fadeInTime, FinishFadeInStartLoading);
	}

	private void FinishFadeInStartLoading()
	{
		OnStartingFadeInDone.Invoke();
		UpdateTooltipText();

		ActiveObject.SetActive(true);

		// The loading panel is activated before this fade, and scene loading starts only after the
		// fade finishes.
		ScreenFadeManager.Instance.FadeOut(FadeOutTime, StartLoadSceneCoroutine);
	}

	private void UpdateTooltipText()
	{
		List<string> lines = TooltipDataManager.Instance.TooltipLines;
		if (TooltipTextIndices.Count == 0)
		{
			TooltipTextIndices.AddRange(ListExtension.FillListWithInts(lines.Count));
		}

		// If the pool is [0, 3, 5] and RandomIndex returns 1, tooltip 3 is shown and [0, 5]
		// remains.
		int localIndexForPopping = TooltipTextIndices.RandomIndex();
		int indexForDataManager = TooltipTextIndices[localIndexForPopping];

		TooltipTextIndices.RemoveAt(localIndexForPopping);

		TooltipText.text = TooltipDataManager.Instance.GetTooltipAtIndex(indexForDataManager);
	}

	private void StartLoadSceneCoroutine()
	{
		// An empty scene name skips the async load and goes straight to preparation.
		if (_newSceneName == string.Empty)
		{
			PrepareNewOrCurrentScene();
		}
		else
		{
			StartCoroutine("LoadSceneCoroutine");
		}
	}

	private IEnumerator LoadSceneCoroutine()
	{
		SetLoadingActivityText(LoadingSceneActivityText);
		LoadingProgressSlider.value = 0;

		AsyncOperation asyncLoading = SceneManager.LoadSceneAsync(_newSceneName, LoadSceneMode.Single);
		// With activation held back, Unity's async load stops at progress 0.9, so the loop polls
		// only up to that value.
		asyncLoading.allowSceneActivation = false;
		while (asyncLoading.progress < 0.9f)
		{
			SetLoadingProgress(asyncLoading.progress);
			yield return null;
		}

		// Shows 100% before activating; activation changes the active scene, and
		// OnSceneChangedListener continues the chain from there.
		SetLoadingProgress(1);
		asyncLoading.allowSceneActivation = true;
	}

	private void OnSceneChangedListener(Scene oldScene, Scene newScene)
	{
		// Matched by name only, so a change to any other scene does not advance loading.
		if (newScene.name.Equals(_newSceneName))
		{
			_oldScene = oldScene;
			_newScene = newScene;

			PrepareNewOrCurrentScene();
		}
	}

	private void PrepareNewOrCurrentScene()
	{
		// With a prewarm manager, generation waits for its display callback; without one it starts
		// at once.
		if (this.PrewarmTexturesManager != null)
		{
			PrewarmTexturesManager.gameObject.SetActive(true);
			this.PrewarmTexturesManager.StartDisplay(() =>
			{
				PostSceneLoadStartGeneration();
			});
		}
		else
		{
			PostSceneLoadStartGeneration();
		}
	}

	private void FinishFadeInEndLoading()
	{
		ActiveObject.SetActive(false);

		// When a cinematic follows, the closing fade out is skipped and the end step runs
		// immediately.
		if (ShouldDisplayCinematicOnLoadingEnd())
		{
			FinishFadeOutEndLoading();
		}
		else
		{
			ScreenFadeManager.Instance.FadeOut(FadeOutTime, FinishFadeOutEndLoading);
		}
	}

	private void FinishFadeOutEndLoading()
	{
		// Time stays frozen when a cinematic is about to play.
		if (!ShouldDisplayCinematicOnLoadingEnd())
		{
			Time.timeScale = 1;
		}

		OnSceneChangedEvent.Invoke(_oldScene, _newScene);

		// Cleared so a later transition does not report these scenes again.
		_oldScene = new Scene();
		_newScene = new Scene();

		if (_newGameStateType == typeof (GameStatePlaying))
		{
			GameStatePlaying gameStatePlaying = GameLogic.Instance.GetState<GameStatePlaying>();

			if (!(gameStatePlaying.CurrentState is NormalPlayingSubstate))
			{
				Debug.LogError("Setting GameState Playing substate to NormalPlayingSubstate");
				gameStatePlaying.ChangeState(typeof (NormalPlayingSubstate));
			}
		}

		// True only for a gameplay target. A cinematic or story dialog sets it false; otherwise it
		// decides whether each active player spawns the post-travel prefab.
		bool shouldChangeState = _newGameStateType == typeof (GameStatePlaying);

		CinematicData possibleCinematicData = GetCinematicDataToDisplay();
		if (possibleCinematicData != null)
		{
			shouldChangeState = false;

			if (possibleCinematicData == StartingCinematic)
			{
				// Recorded here so GetCinematicDataToDisplay stops choosing the starting cinematic
				// on later lobby entries.
				AccountReferenceManager.Instance.GlobalProgressionManager.SetDidShowStartingCinematic(true);
			}

			GameStateCinematic cinematicState = GameLogic.Instance.GetState<GameStateCinematic>();

			// The cinematic state receives the target state and a callback, so this method does
			// not change state itself.
			cinematicState.OverrideNextGameState = GameLogic.Instance.GetState(_newGameStateType);
			cinematicState.CallbackBeforeStateExit = CheckCinematicNextStateCallback;

			possibleCinematicData.Play();
		}
		else
		{
			var storyState = GameLogic.Instance.GetState<GameStateStoryDialog>();
			StoryDialogData data = null;
			if (_newGameStateType == typeof (GameStateLobby))
			{
				data = StoryDirectorRuntimeManager.Instance.GetStoryDataForLobbyEnter();
			}
			else if (_newGameStateType == typeof (GameStatePlaying))
			{
				data = StoryDirectorRuntimeManager.Instance.GetStoryDataForGalaxyEnter();
			}

			if (data != null)
			{
				// The story dialog receives the target state before showing, and this method skips
				// its own state change.
				storyState.OverrideNextGameState = GameLogic.Instance.GetState(_newGameStateType);

				storyState.ShowDialog(data, -1);

				shouldChangeState = false;
			}
			else
			{
				if (shouldChangeState)
				{
					PlayerReferenceManager.Instance.ForeachActivePlayerInterface(
						pd => { pd.SessionData.Interface.PlayerRepresentationController.SpawnPostTravelPrefab(); });
				}
				
				// This branch is reached only when there is no cinematic and no story data for the
				// target.
				GameLogic.Instance.ChangeState(_newGameStateType);
			}
		}

		// Cleared at the end of every transition.
		_newSceneName = string.Empty;
	}

	/// <summary>
	/// Runs before the cinematic state exits. If story data exists for the target, it retargets the
	/// cinematic to the story dialog and gives the dialog the target state, giving the order
	/// cinematic, dialog, target.
	/// </summary>
	private void CheckCinematicNextStateCallback()
	{
		StoryDialogData data = null;
		if (_newGameStateType == typeof (GameStateLobby))
		{
			data = StoryDirectorRuntimeManager.Instance.GetStoryDataForLobbyEnter();
		}
		else if (_newGameStateType == typeof (GameStatePlaying))
		{
			data = StoryDirectorRuntimeManager.Instance.GetStoryDataForGalaxyEnter();
		}

		if (data != null)
		{
			var storyState = GameLogic.Instance.GetState<GameStateStoryDialog>();
			storyState.OverrideNextGameState = GameLogic.Instance.GetState(_newGameStateType);

			storyState.OverrideDialogData = data;
			storyState.OverrideRelevantPlayerID = -1;

			GameStateCinematic cinematicState = GameLogic.Instance.GetState<GameStateCinematic>();
			cinematicState.OverrideNextGameState = storyState;
		}
	}

	/// <summary>
	/// A global prevent flag returns null. For a lobby target, the starting cinematic is chosen
	/// only if not yet shown and not in the tutorial biome. Any other target gets the red final
	/// entrance cinematic in the red final biome. All other cases return null.
	/// </summary>
	private CinematicData GetCinematicDataToDisplay()
	{
		if (StoryDialogDataManager.Instance.OverridePreventCinematics) {
			return null;
		}
		
		bool isLobbyNext = _newGameStateType == typeof (GameStateLobby);
		bool isRedFinal = GalaxyProgressRuntimeManager.Instance.IsRedFinalBiome;
		
		if (isLobbyNext) {
			bool shown = AccountReferenceManager.Instance.GlobalProgressionManager.Data.DidShowStartingCinematic;
			bool isTutorialBiome = GalaxyProgressRuntimeManager.Instance.IsInTutorialBiome;

			if (!shown && !isTutorialBiome) {
				return StartingCinematic;
			}
		}
		else if (isRedFinal) {
			return RedFinalEntranceCinematic;
		}

		return null;
	}

	/// <summary>
	/// Recomputed on each call, so it follows the current progression flags.
	/// </summary>
	private bool ShouldDisplayCinematicOnLoadingEnd()
	{
		return GetCinematicDataToDisplay() != null;
	}

	#endregion

	private void PostSceneLoadStartGeneration()
	{
		StartCoroutine("GenerationCoroutine");
	}

	private IEnumerator GenerationCoroutine()
	{
		GalaxyProgressDataManager.Instance.CheckShuffleBiomes();
		StoryDirectorRuntimeManager.CheckCreate();
		
		bool isLobbySceneNext = false;
		bool isGameplaySceneNext = false;

		if (_newGameStateType == typeof (GameStateLobby))
		{
			isLobbySceneNext = true;
		}
		else if (_newGameStateType == typeof (GameStatePlaying))
		{
			isGameplaySceneNext = true;
		}

		// Prewarm display is hidden before any generation work starts.
		if (PrewarmTexturesManager)
		{
			if (PrewarmTexturesManager.gameObject.activeSelf)
			{
				PrewarmTexturesManager.gameObject.SetActive(false);
			}
		}
		
		if (isLobbySceneNext)
		{
			CameraManager.Instance.SetCurrentPPFXData(PPFXDataManager.Instance.LobbyData);

			// Entering the lobby resets galaxy progress and prepares the starting biome before
			// gameplay can begin.
			GalaxyProgressRuntimeManager.Instance.CustomReset();

			GalaxyProgressRuntimeManager.Instance.PrepareStartingBiome();
			
			InfoDisplayManager.PreloadInstance();

			// Each yield spreads setup over separate frames.
			yield return null;
		}

		if (isGameplaySceneNext || isLobbySceneNext)
		{
			RuntimeLootManager.Instance.ClearForGalaxyChange();
		}
		
		if (isGameplaySceneNext)
		{
			RevivalDataManager.PreloadInstance();

			yield return null;

			CommonLayerMaskDataManager.PreloadInstance();

			yield return null;

			MaterialTypeDataManager.PreloadInstance();

			yield return null;

			// A fresh start, a run after death or a restart from the pause menu resets progress to
			// the starting biome. Any transition that is not from the lobby advances to the next
			// galaxy. From the lobby, the prepared biome is kept.
			if (_lastGameState == null || _lastGameState is GameStateAllPlayersDead || _lastGameState is GameStatePaused) //starting game, died game and restarted game
			{
				GalaxyProgressRuntimeManager.Instance.CustomReset();
				GalaxyProgressRuntimeManager.Instance.PrepareStartingBiome();
			}
			else if (!(_lastGameState is GameStateLobby))
			{
				// Any other earlier state advances to the next galaxy, e.g. index 2 becomes 3.
				GalaxyProgressRuntimeManager.Instance.SetGalaxyIndex(GalaxyProgressRuntimeManager.Instance.CurrentGalaxyIndex + 1);
			}

			// Tutorial redirect applies only on a fresh start or from the lobby, and it is
			// one-shot.
			if (_lastGameState == null || _lastGameState is GameStateLobby)
			{
				if (GoToTutorial)
				{
					GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID = GalaxyProgressDataManager.Instance.BiomeDataZero.BiomeID;
					GoToTutorial = false;
				}
			}

			string biomeID = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID;
			GalaxyBiomeData biomeData = GalaxyProgressDataManager.Instance.GetBiomeDataFromID(biomeID);

			// Counted before generation, on every gameplay entry into this biome.
			AccountReferenceManager.Instance.GlobalProgressionManager.Data.UpdateBiomeEnterCount(biomeID);

			CameraManager.Instance.SetCurrentPPFXData(biomeData.PPFXData);

			GalaxyMusicRuntimeManager.PreloadInstance();
			GalaxyMusicRuntimeManager.Instance.Setup();

			yield return null;
			
			AudioEnvironmentZoneManager.PreloadInstance();
			AudioEnvironmentZoneManager.Instance.Setup();

			PlayerEngagementRuntimeManager.Instance.Setup();

			yield return null;

			if (!OverrideSkipBackgroundGeneration) {
				SetLoadingActivityText(GeneratingBackgroundActivityText);
				// Yielding on StartCoroutine waits until the nested coroutine finishes.
				yield return StartCoroutine("BackgroundGenerationCoroutine");
			}

			if (!OverrideSkipGameplayGeneration)
			{
				SetLoadingActivityText(GeneratingGameplayActivityText);
				yield return StartCoroutine("GameplayGenerationCoroutine");
			}

			PathfindingGridManager.Setup();
		}

		SetLoadingActivityText(FinalizingSceneActivityText);

		if (isGameplaySceneNext || isLobbySceneNext)
		{
			if (DoPrepoolPlayerBullets)
			{
				BulletFactory.Instance.PrepoolPlayerBullets(PrepoolBulletCount,
					WeaponComponentManager.Instance.GetIDs(PlayerWeaponDefinitionGroupID).ToArray());
			}

			if (CreditsDataManager.Instance.UsePrepooling)
			{
				yield return StartCoroutine(CreditsDataManager.Instance.PrePool());
			}

			yield return null;

			// Gameplay uses the starting sector's arrival group when present and otherwise a
			// PlayerArrivalPositionGroup found in the scene, with PlayerPositionManager as the
			// last fallback. The lobby always uses PlayerPositionManager.
			IPlayerPositionProvider positionProvider;
			if (isGameplaySceneNext)
			{
				if (GalaxyHexGridGeneration.Instance != null)
				{
					var situation = GalaxyHexGridGeneration.Instance.StartingSectorGet.ArriveCell.CentralSituation;
					if (situation != null)
					{
						positionProvider = situation.ArrivalGroup;
						if (positionProvider == null)
						{
							Debug.LogError("Arrival group was null in central situation " + situation.name + " defaulting to PlayerPositionManager.Instance");
							positionProvider = PlayerPositionManager.Instance;
						}
					}
					else
					{
						positionProvider = PlayerPositionManager.Instance;
					}
				}
				else
				{
					Debug.LogWarning("No GalaxyHexGridGeneration found, trying to find PositionGroup, if it fails, defaulting to forced player position manager");
					var pgroup = FindObjectOfType<PlayerArrivalPositionGroup>();
					if (pgroup != null) 
						positionProvider = pgroup;
					else
						positionProvider = PlayerPositionManager.Instance;
				}
			}
			else
			{
				positionProvider = PlayerPositionManager.Instance;
			}

			// Camera is moved to the position returned for arguments 0 and 1 before players spawn.
			Vector3 targetPosition = positionProvider.GetInitialPositionForPlayer(0, 1);
			CameraManager.Instance.ForceInstantCameraTranslationPosition(targetPosition);

			// Portal keys reset on every lobby entry, and on gameplay entry only when
			// ResetKeysOnGalaxyPass is set.
			if (!isGameplaySceneNext)
			{
				PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount = 0;
			}
			else if (GalaxyProgressDataManager.Instance.ResetKeysOnGalaxyPass)
			{
				PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount = 0;
			}

			PlayerReferenceManager.Instance.SpawnPlayers(positionProvider, isGameplaySceneNext);

			yield return null;

			//Do an update manually AFTER player is spawned to refresh camera to focus on player. Setter will not actually refresh.
			CameraManager.Instance.ForceUpdatePositionInstant();
			CameraManager.Instance.RefreshZPositionCache();

			yield return null;
			OcclusionActivationObjectManager.Instance.ForceUpdateVisibility();
			yield return null;

			Vector2 centerPosition = Vector2.zero;
			// Default pathfinding area is 150 by 150 at the origin; gameplay entry replaces it
			// below.
			Vector2 size = Vector2.one * 150;

			if (isGameplaySceneNext)
			{
				if (GalaxyHexGridGeneration.Instance != null)
				{
					// Cleared before MoveCenter so the wait loop blocks until the callback fires.
					_pathfindingUpdateIsDone = false;

					GalaxySector sector = null;
					GalaxyHexCell cell = GalaxyHexGridGeneration.Instance.GridCells.GetCell(CellUtilities.GetCellIDForPosition(targetPosition));
					if (cell != null)
						sector = cell.MySector;
					centerPosition = targetPosition;
					if (sector)
					{
						// Bounds min (-40, -30) and max (60, 50) give size (100, 80) and center
						// (10, 10).
						size = sector.BoundsMax - sector.BoundsMin;
						centerPosition = (sector.BoundsMax + sector.BoundsMin)/2f;
					}
				}
				else
				{
					centerPosition = targetPosition;
					size = GalaxyHexDataManager.Instance.DefaultCastSizeWhenNoGeneration;
					Debug.LogWarning("Defaulting pathfinding, no GalaxyHexGridGeneration, you probably turned it off for faster playtesting.");
				}
				
				PathfindingGridManager.MoveCenter(centerPosition, PathfindingUpdateDoneCallback, null, size.x, size.y);

				float pfwaitstarttime = Time.realtimeSinceStartup;
				// No timeout; the coroutine waits as long as the pathfinding move takes.
				while (!_pathfindingUpdateIsDone)
				{
					yield return null;
				}

				Debug.LogWarning("Travelling extra time spent on pathfinding : " + (Time.realtimeSinceStartup - pfwaitstarttime));
			}
		}

		// This final fade runs for every target, including targets that skipped all setup.
		ScreenFadeManager.Instance.FadeIn(FadeInTime, FinishFadeInEndLoading);
	}

	private void PathfindingUpdateDoneCallback()
	{
		_pathfindingUpdateIsDone = true;
		// Scanning starts only after the grid has finished moving.
		PathfindingGridManager.Instance.StartScanning();
	}

	private IEnumerator BackgroundGenerationCoroutine()
	{
		// Missing tag or generator component only logs, and the coroutine ends without waiting.
		var go = GameObject.FindGameObjectWithTag("ProcedurallyGeneratedBackground");
		if (go != null)
		{
			var generator = go.GetComponent<GalaxyBackgroundGenerator>();
			if (generator != null)
			{
				_canContinue = false;
				generator.Generate(GenerationContinueFlagCallback);

				while (!_canContinue)
				{
					yield return null;
				}
			}
			else
			{
				Debug.LogWarning("Loading - Generation - object with ProcedurallyGeneratedBackground tag found, but without the GeneratorCompositeManaer!");
			}
		}
		else
		{
			Debug.Log("Loading - Generation - No object with ProcedurallyGeneratedBackground tag found!");
		}
	}

	private void GenerationContinueFlagCallback()
	{
		_canContinue = true;
	}

	private void GameplayGenerationProgressCallback(float value)
	{
		SetLoadingProgress(value);
	}

	/// <summary>
	/// Generator progress drives the loading bar through GameplayGenerationProgressCallback; the
	/// coroutine ends when the completion callback fires.
	/// </summary>
	private IEnumerator GameplayGenerationCoroutine()
	{
		var go       = GameObject.FindGameObjectWithTag("GalaxyHexGridGeneration");
		
		if (go != null)
		{
			var generator = go.GetComponent<GalaxyHexGridGeneration>();
			if (generator != null)
			{
				_canContinue = false;
				generator.GenerateAll(GenerationContinueFlagCallback, GameplayGenerationProgressCallback);

				while (!_canContinue)
				{
					yield return null;
				}

				// Ends here so the log below runs only when no generator was found.
				yield break;
			}	
		}

		Debug.Log("Loading - Generation - No object with GalaxyHexGridGeneration tag found!");
	}
}
