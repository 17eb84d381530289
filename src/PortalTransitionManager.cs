/*
 * Runs the teleport sequences players see during a run: warping to the next galaxy or to the lobby
 * by loading a scene, jumping players to coordinates inside the current galaxy, and snapping them
 * to a free spot near a valid cell. A single persistent instance, found or created through
 * Instance, drives each sequence as a coroutine. The _isTransitioning flag stops a second guarded
 * sequence from starting until the running one clears it. Warp visuals come from one cached effect
 * object per biome, moved under the camera while shown and parked under this object afterwards.
 * Screen fades, game substates, post-processing and player input are switched in a fixed order
 * around every jump.
 */
using Pathfinding;
using Pathfinding.RVO;
using System;
using System.Collections;
using UnityEngine;

public class PortalTransitionManager : MonoBehaviour
{
    private static PortalTransitionManager _instance;

    /// <summary>
    /// Resources path of the prefab that Instance spawns when no manager exists in the loaded
    /// scenes.
    /// </summary>
    public static string ResourcePath = "PortalTransitionManager";

    /// <summary>
    /// Makes Initialize run only once, whether it is reached from OnEnable or from Instance.
    /// </summary>
    private bool _isInitialized;

    public GameObject TravelEffectPrefab;
    public float TimeBeforeWarpStart = 3f;
    public float TimeWhileWarpEffectActive = 1f;
    public float TimeFromEmissionInactiveToFadeInToBlack = .5f;
    /// <summary>
    /// Per-player offsets from the target, used when more than one player is placed without an
    /// arrival provider. The Nth living player takes entry N times PlayerOffsetScale; with the
    /// defaults, the second player lands 2 units left of the target.
    /// </summary>
    public System.Collections.Generic.List<Vector3> PlayerOffsetDirection = new System.Collections.Generic.List<Vector3>() { Vector3.right, Vector3.left, Vector3.up, Vector3.down };
    public float PlayerOffsetScale = 2f;

    /// <summary>
    /// Duration of every screen fade and of the wait that follows each fade.
    /// </summary>
    public float ScreenFadeTime = .5f;

    [Header("Galaxy Transition")]
    public float TimeWhileWarpEffectActiveNextGalaxyTransition = 1f;
    /// <summary>
    /// Passed to the loading state as its fade-in time, and also waited after the scene request
    /// before the effect is hidden.
    /// </summary>
    public float FadeInTimeNextGalaxyTransition = .5f;

    /// <summary>
    /// Extra wait in TravelCoroutine between the fade to black and the warp effect; values at or
    /// below zero skip it.
    /// </summary>
    private float _travelTimeBeforeWarpStart;


    /// <summary>
    /// Raised after a coordinate jump with the player's cell before and after the move, and only
    /// while a GalaxySpaceJumpManager instance exists.
    /// </summary>
    public SafeEvent<GalaxyHexCell, GalaxyHexCell> OnCellChangedByJump = new SafeEvent<GalaxyHexCell, GalaxyHexCell>();

    /// <summary>
    /// Set by the guarded entry points and cleared when their coroutine finishes or aborts; while
    /// it is true, new guarded requests log an error and return.
    /// </summary>
    private bool _isTransitioning;

    private Transform _myTransform;

    [Header("Runtime")]
    public System.Collections.Generic.List<Transform> WarpEffectInstances = new System.Collections.Generic.List<Transform>();
    private System.Collections.Generic.Dictionary<string, int> _warpEffectInstancesPerBiome = new System.Collections.Generic.Dictionary<string, int>();

    /// <summary>
    /// Cleared before the pathfinding grid is re-centred and set again by its completion callback;
    /// TravelCoroutine polls it. It starts true, so no wait is pending at first.
    /// </summary>
    private bool _pathfindingUpdateIsDone = true;

    /// <summary>
    /// Returns the cached instance without searching or spawning, so the result can be null.
    /// </summary>
    public static PortalTransitionManager RawInstance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Looks up the cached instance first, then any manager in the loaded scenes, then spawns the
    /// Resources prefab. When the spawned prefab is active, Unity already called OnEnable during
    /// Instantiate, so the explicit Initialize call is a no-op because of _isInitialized. If the
    /// instance is still null after all steps, it only logs a warning.
    /// </summary>
    public static PortalTransitionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<PortalTransitionManager>();
                if (_instance == null)
                {
                    _instance = ((GameObject)GameObject.Instantiate(Resources.Load(PortalTransitionManager.ResourcePath))).GetComponent<PortalTransitionManager>();
                    _instance.Initialize();
                }
            }

            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }

            return _instance;
        }
    }

    public Transform MyTransform
    {
        get
        {
            if (_myTransform == null)
            {
                _myTransform = this.transform;
            }
            return _myTransform;
        }
    }

    private void OnEnable()
    {
        Initialize();
    }

    /// <summary>
    /// Marks the object to survive scene loads. This lets NextGalaxyCoroutine keep running after it
    /// requests a new scene, and keeps warp effects parented here alive through the change.
    /// </summary>
    private void Initialize()
    {
        if (_isInitialized)
        {
            return;
        }

        _isInitialized = true;
        DontDestroyOnLoad(this.gameObject);
    }

    #region Next Galaxy
    /// <summary>
    /// Starts the galaxy-to-galaxy warp; it resets the extra warp wait to zero so an earlier
    /// coordinate jump's value isn't carried over.
    /// </summary>
    public void TravelToNextGalaxy()
    {
        if (_isTransitioning)
        {
            Debug.LogError("TravelToNextGalaxy - Already in transition - this should not be triggered!");
            return;
        }

        _isTransitioning = true;
        _travelTimeBeforeWarpStart = 0f;

        this.StartCoroutine(NextGalaxyCoroutine(true));
    }

    /// <summary>
    /// Keeps one effect per biome, addressed by list index. For example, the first request for
    /// biome A spawns index 0 and the first for B spawns index 1; a later request for A reuses
    /// element 0, reparents it under the camera translation transform, moves it and reactivates it.
    /// </summary>
    public Transform GetPortalForBiomeID(string biomeID, Vector3 position)
    {
        if (_warpEffectInstancesPerBiome.ContainsKey(biomeID))
        {
            Transform t = this.WarpEffectInstances[_warpEffectInstancesPerBiome[biomeID]];
            t.SetParent(CameraManager.Instance.TranslationTransform);
            t.position = position;
            t.gameObject.SetActive(true);

            return t;
        }
        else
        {
            // First request for this biome: spawn its warp prefab from the pool and record the
            // index it takes in the list.
            GameObject prefab = GalaxyProgressDataManager.Instance.SharedBiomeData.GetSharedBiomeDataByID(biomeID).WarpEffectPrefab;

            Transform t = Utilities.Pool.Instance.Spawn(prefab.transform, position, Quaternion.identity, CameraManager.Instance.TranslationTransform);
            this.WarpEffectInstances.Add(t);
            _warpEffectInstancesPerBiome.Add(biomeID, this.WarpEffectInstances.Count - 1);
            return t;
        }
    }

    /// <summary>
    /// The argument is true for a new galaxy and false for the lobby. The run is: travelling
    /// substate, fade to black, UI and cursor reset, warp effect shown at the camera, fade back in,
    /// hold, normal substate, scene request, wait, then cleanup. With the defaults (0.5 s fades, 1
    /// s hold), the scene request comes about 2 s of waiting after the start.
    /// </summary>
    private IEnumerator NextGalaxyCoroutine(bool isNextGalaxy)
    {
        // Early exits must clear _isTransitioning themselves, because the clear at the end is
        // never reached.
        if (!PlayerReferenceManager.Instance.IsAnyPlayerAlive)
        {
            Debug.LogWarning("All players are dead - this should not happen");
            _isTransitioning = false;
            yield break;
        }

        if (PlayerReferenceManager.Instance.IsAnyPlayerDowned)
        {
            Debug.LogWarning("Players downed while portal in transition - fix this, should not be allowed to happen");
            _isTransitioning = false;
            yield break;
        }

        // Both states are fetched up front, since the same lobby check later decides which one
        // gets the travelling substate and which one gets the normal substate after the hold.
        GameStatePlaying playingGameState = GameLogic.Instance.GetState<GameStatePlaying>();
        GameStateLobby lobbyGameState = GameLogic.Instance.GetState<GameStateLobby>();
        if (SceneDataManager.Instance.IsLobbyScene())
        {
            lobbyGameState.ChangeState(typeof(TravellingLobbySubstate));
        }
        else
        {
            playingGameState.ChangeState(typeof(TravellingPlayingSubstate));
            var travelState = playingGameState.GetState(typeof(TravellingPlayingSubstate)) as TravellingPlayingSubstate;
            travelState.SetIsTravellingToOtherGalaxy(true);
        }

        //fade to black
        ScreenFadeManager.Instance.FadeIn(ScreenFadeTime);

        //wait for it to be black
        yield return this.StartCoroutine(CoroutineUtil.WaitForSecondsRealtime(ScreenFadeTime));

        //wipe cursor mode modifiers
        CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.None);

        // Tears down the shared gameplay UI only when it is currently set up.
        if (CommonUIManager.Instance.GetById("SharedPlayerGameplay").Instance != null)
        {
            CommonUIManager.Instance.UnSetup("SharedPlayerGameplay");
        }

        Transform camTrans = CameraManager.Instance.TranslationTransform;
        Vector3 camPos = camTrans.position;
        // The effect sits at the camera's x and y on the z = 0 plane.
        camPos.z = 0;

        Transform travelEffectInstance = null;

        // Biome choice: a new galaxy uses the next galaxy's biome, unless the player is in the
        // lobby or no next data exists, in which case it uses the current galaxy's biome. Lobby
        // travel always uses the current biome.
        if (isNextGalaxy)
        {

            if (SceneDataManager.Instance.IsLobbyScene() || GalaxyProgressRuntimeManager.Instance.NextGalaxyData == null)
            {
                //in lobby or no data yet, travel to current galaxy

                if(!AccountReferenceManager.Instance.GlobalProgressionManager.Data.DidSeeTutorial)
                {
                    //enforce tutorial biome if not seen
                    GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID = GalaxyProgressDataManager.Instance.BiomeDataZero.BiomeID;
                }
                travelEffectInstance = GetPortalForBiomeID(GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID, camPos);

            }
            else
            {
                travelEffectInstance = GetPortalForBiomeID(GalaxyProgressRuntimeManager.Instance.NextGalaxyData.BiomeID, camPos);
            }

        }
        else
        {
            travelEffectInstance = GetPortalForBiomeID(GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID, camPos);
        }

        //start travel effect
        ParticleSystem[] ps = travelEffectInstance.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < ps.Length; i++)
        {
            ps[i].SetEmissionActive(true);
            ps[i].Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            ps[i].Simulate(0, false, true);

            ps[i].Play();
        }

        //disable camera postprocessing
        CameraManager.Instance.MyMainCameraPostProcessingBehaviour.enabled = false;

        //fade from black -> show travel effect
        ScreenFadeManager.Instance.FadeOut(ScreenFadeTime);

        //wait for it to be done
        yield return this.StartCoroutine(CoroutineUtil.WaitForSecondsRealtime(ScreenFadeTime));

        //wait extra seconds
        yield return this.StartCoroutine(CoroutineUtil.WaitForSecondsRealtime(TimeWhileWarpEffectActiveNextGalaxyTransition));

        if (SceneDataManager.Instance.IsLobbyScene())
        {
            lobbyGameState.ChangeState(typeof(NormalLobbySubstate));
        }
        else
        {
            playingGameState.ChangeState(typeof(NormalPlayingSubstate));
        }

        // The loading state fades in over FadeInTimeNextGalaxyTransition, and this coroutine waits
        // that same time after the scene request before it hides the effect.
        GameLogic.Instance.GetState<GameStateLoading>().SetOverrideFadeInTime(this.FadeInTimeNextGalaxyTransition);

        // Parks the effect under this object, which survives scene loads, before the scene
        // request, so it can be reused later.
        travelEffectInstance.SetParent(this.MyTransform);

        // A new galaxy loads the gameplay scene; lobby travel ends the run and loads the lobby.
        if (isNextGalaxy)
        {
            SceneDataManager.Instance.GoToGameplayScene();
        }
        else
        {
            TravelToLobbyEnd();
        }

        yield return this.StartCoroutine(CoroutineUtil.WaitForSecondsRealtime(FadeInTimeNextGalaxyTransition));

        travelEffectInstance.gameObject.SetActive(false);

        CameraManager.Instance.MyMainCameraPostProcessingBehaviour.enabled = true;

        _isTransitioning = false;
    }

    #endregion

    #region To Lobby

    /// <summary>
    /// If the current biome is the tutorial biome, marks the tutorial as seen before leaving. An
    /// instant request skips the effect and never sets _isTransitioning; otherwise the shared
    /// coroutine runs in lobby mode.
    /// </summary>
    public void TravelToLobby(bool instant)
    {
        if (_isTransitioning)
        {
            Debug.LogError("TravelToLobby - Already in transition - this should not trigger!");
            return;
        }

        if (GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID == GalaxyProgressDataManager.Instance.BiomeDataZero.BiomeID)
        {
            //in tutorial - player survived for sure
            AccountReferenceManager.Instance.GlobalProgressionManager.Data.DidSeeTutorial = true;
            // Broadcasts the tutorial-seen flag after it has been stored.
            GameLogic.Instance.InvokeBroadcastString("DidSeeTutorial");
        }

        if (instant)
        {
            TravelToLobbyEnd();
        }
        else
        {
            _isTransitioning = true;
            _travelTimeBeforeWarpStart = 0f;
            this.StartCoroutine(NextGalaxyCoroutine(false));

        }

    }

    /// <summary>
    /// Ends the run as a win before requesting the lobby scene.
    /// </summary>
    private void TravelToLobbyEnd()
    {
        //end the current run -> load reward scene from there!
        RunManager.EndRun(RunManager.RunResult.Win);
        SceneDataManager.Instance.GoToLobbyScene();
    }
    #endregion

    #region To Safe Position
    /// <summary>
    /// Finds a free spot inside the valid cell okID, starting on the side facing invalidID, and
    /// teleports the players there. This method doesn't check or set _isTransitioning.
    /// </summary>
    public void TravelToSafePosition(Point2Int okID, Point2Int invalidID)
    {
        //1. Find a safe position to travel to
        //.. try a position in between
        //.. check collision, otherwise position anywhere
        //.. teleport to safe position

        GalaxyHexCell okCell = GalaxyHexGridGeneration.Instance.GridCells.GetCell(okID);
        bool foundPosition = false;
        Vector3 foundPositionVector = Vector3.zero;

        Vector3 okPosition = CellUtilities.GetPositionForCell(okID);
        Vector3 invalidPosition = CellUtilities.GetPositionForCell(invalidID);

        LayerMask mask = GalaxyHexDataManager.Instance.SafeCastLayerMask;
        float checkSize = GalaxyHexDataManager.Instance.SafeCastRadius;
        int attempts = GalaxyHexDataManager.Instance.DirectionCastAttempts;

        // Every cast centre stays within this distance of okPosition, so a free circle never
        // reaches past the cell's decorator outer radius; for example, outer radius 10 and cast
        // radius 1 give 9.
        float checkMaxDir = GalaxyHexDataManager.Instance.HexCellDecoratorOuterRadius - checkSize;
        // diff is the unit direction from the invalid cell to the ok cell.
        Vector3 diff = okPosition - invalidPosition;
        diff.Normalize();


        // The swept segment goes through okPosition, from checkMaxDir toward the invalid cell to
        // checkMaxDir on the far side.
        Vector3 kCheckMaxDirPosition = okPosition - (diff.normalized * checkMaxDir);
        Vector3 invalidCheckMaxDirPosition = okPosition + (diff.normalized * checkMaxDir);

        //remember value, set false
        bool hittriggerQueriesBl = Physics2D.queriesHitTriggers;
        // Trigger colliders are ignored while probing; the previous setting is restored once both
        // probe loops are done.
        Physics2D.queriesHitTriggers = false;

        for (int i = 0; i < attempts; i++)
        {
            // Samples the segment evenly from end to end. With 5 attempts, perc is 0, 0.25, 0.5,
            // 0.75 and 1, so the middle probe lands exactly on okPosition.
            float perc = (i / ((float)(attempts - 1)));
            Vector2 castPos = Vector3.Lerp(kCheckMaxDirPosition, invalidCheckMaxDirPosition, perc);
            DebugUtilities.DrawCircle(castPos, checkSize, Color.red, 2f);

            // The returned Collider2D converts to true when any collider on the mask overlaps the
            // circle.
            bool collided = Physics2D.OverlapCircle(castPos, checkSize, (int)mask);


            if (!collided)
            {
                foundPosition = true;
                foundPositionVector = castPos;
                break;
            }
        }

        // Falls back to random points spread over the disc of radius checkMaxDir around
        // okPosition.
        if (!foundPosition)
        {
            //random cast
            int rattempts = GalaxyHexDataManager.Instance.RandomCastAttempts;
            for (int j = 0; j < rattempts; j++)
            {
                // These points are around okPosition.
                Vector2 castPos = (Vector2)okPosition + UnityEngine.Random.insideUnitCircle * checkMaxDir;
                DebugUtilities.DrawCircle(castPos, checkSize, Color.red, 2f);

                bool collided = Physics2D.OverlapCircle(castPos, checkSize, (int)mask);

                if (!collided)
                {
                    foundPosition = true;
                    foundPositionVector = castPos;
                    break;
                }
            }
        }


        //restore value
        Physics2D.queriesHitTriggers = hittriggerQueriesBl;

        // Last resort: the first slot of a one-player layout at the arrival cell of the ok cell's
        // sector.
        if (!foundPosition)
        {
            Debug.LogError("Did not find suitable position, teleporting to the sector start");
            GalaxyHexCell cell = okCell.MySector.ArriveCell;
            foundPositionVector = cell.CentralSituation.ArrivalGroup.GetInitialPositionForPlayer(0, 1);


        }

        // StartCoroutine runs the coroutine up to its first yield right away, so the players are
        // moved before this method returns; input comes back two frames later.
        this.StartCoroutine(SafeTravelCoroutine(foundPositionVector));
    }

    private IEnumerator SafeTravelCoroutine(Vector3 targetPosition)
    {
       // A lone player is placed exactly on the target instead of being offset.
       bool isOnlyPlayer = PlayerReferenceManager.Instance.ActivePlayerCount == 1;
        int counter = 0;

        PlayerReferenceManager.Instance.ForeachActivePlayer(p =>
        {
            // Dead players are skipped and don't advance counter, so offsets are handed out in
            // order of living players only.
            if (p.SessionData.State == PlayerData.PlayerState.Dead)
            {
                return;
            }
            PlayerInterface inter = p.SessionData.Interface;
            PlayerMovement playerMovement = (PlayerMovement)inter.EntityMovement;

            inter.PlayerRepresentationController.SetTrailsObjectActive(false);
            inter.InputController.CanAcceptInput = false;
            inter.InputController.Stop(true);
            Vector3 targetPositionPlayer = targetPosition + (PlayerOffsetDirection[counter] * PlayerOffsetScale);
            if(isOnlyPlayer)
            {
                //dont translate when no other players are present
                targetPositionPlayer = targetPosition;
            }
            // Clamping is off while both the rigidbody and the transform are set, so physics and
            // rendering agree on the new position at once. Trails are off during the move and
            // switched back on after it.
            playerMovement.ShouldClamp = false;
            playerMovement.Rigidbody.position = targetPositionPlayer;
            playerMovement.Rigidbody.velocity = Vector2.zero;
            playerMovement.Transform.position = targetPositionPlayer;

            inter.PlayerRepresentationController.SetTrailsObjectActive(true);
            counter++;
        });

        // The camera snaps first, then a frame passes before occlusion visibility is refreshed,
        // and another frame passes before input returns.
        CameraManager.Instance.ForceUpdatePositionInstant();
        yield return null;
        OcclusionActivationObjectManager.Instance.ForceUpdateVisibility();
        yield return null;

        // Restores input and clamping for every active player that was frozen above.
        PlayerReferenceManager.Instance.ForeachActivePlayer(p =>
        {
            PlayerMovement playerMovement = (PlayerMovement)p.SessionData.Interface.EntityMovement;

            p.SessionData.Interface.InputController.CanAcceptInput = true;
            playerMovement.ShouldClamp = true;
        });
    }

    #endregion

    #region Arbitrary

    /// <summary>
    /// Jumps the players to coordinates within the current scene. The default
    /// travelTimeBeforeWarpStart of -1, like any value at or below zero, adds no extra wait,
    /// because that wait only runs for positive values.
    /// </summary>
    public void TravelToCoordinates(Vector3 coordinates, bool isTravellingToBoss, System.Action onDoneCallback = null, System.Action onPreFadeOutCallback = null, float travelTimeBeforeWarpStart = -1)
    {
        if (_isTransitioning)
        {
            Debug.LogError("Already in transition");
            return;
        }

        _isTransitioning = true;

        _travelTimeBeforeWarpStart = travelTimeBeforeWarpStart < 0 ? travelTimeBeforeWarpStart : travelTimeBeforeWarpStart;

        this.StartCoroutine(TravelCoroutine(coordinates, isTravellingToBoss, onDoneCallback, onPreFadeOutCallback));
    }

    /// <summary>
    /// Order of steps: fade to black, travelling substate, optional wait, warp effect shown, fade
    /// in, players placed, camera and background moved, pathfinding re-centred, effect held, fade
    /// to black again while pathfinding finishes, pre-fade callback, fade in, jump event, normal
    /// substate, done callback.
    /// </summary>
    private IEnumerator TravelCoroutine(Vector3 targetPosition, bool isTravellingToBoss, Action onDoneCallback, Action onPreFadeOutCallback)
    {
        if (!PlayerReferenceManager.Instance.IsAnyPlayerAlive)
        {
            Debug.LogWarning("All players are dead - this should not happen");
            _isTransitioning = false;
            yield break;
        }

        if (PlayerReferenceManager.Instance.IsAnyPlayerDowned)
        {
            Debug.LogWarning("Players downed while portal in transition - fix this, should not be allowed to happen");
            _isTransitioning = false;
            yield break;
        }

        // The starting cell is captured before anything moves, so the jump event can report both
        // ends.
        GalaxyHexCell startingCell = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();

        GameStatePlaying gameState = GameLogic.Instance.GetState<GameStatePlaying>();

        //fade to black
        ScreenFadeManager.Instance.FadeIn(ScreenFadeTime);

        //wait for it to be black
        yield return this.StartCoroutine(CoroutineUtil.WaitForSecondsRealtime(ScreenFadeTime));

        // The substate changes only after the screen is fully black.
        gameState.ChangeState(typeof(TravellingPlayingSubstate));

        //wait if any extra time given
        if (_travelTimeBeforeWarpStart > 0)
        {
            yield return this.StartCoroutine(CoroutineUtil.WaitForSecondsRealtime(_travelTimeBeforeWarpStart));
        }

        Transform camTrans = CameraManager.Instance.TranslationTransform;
        Vector3 camPos = camTrans.position;
        camPos.z = 0;
        // A boss jump shows the next galaxy's biome effect; any other jump shows the current
        // galaxy's.
        Transform travelEffectInstance = GetPortalForBiomeID(isTravellingToBoss ? GalaxyProgressRuntimeManager.Instance.NextGalaxyData.BiomeID : GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID, camPos);
        ParticleSystem[] ps = travelEffectInstance.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < ps.Length; i++)
        {
            ps[i].SetEmissionActive(true);
            ps[i].Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            ps[i].Simulate(0, false, true);

            ps[i].Play();
        }

        //disable camera postprocessing
        CameraManager.Instance.MyMainCameraPostProcessingBehaviour.enabled = false;

        ScreenFadeManager.Instance.FadeOut(ScreenFadeTime);

        yield return this.StartCoroutine(CoroutineUtil.WaitForSecondsRealtime(ScreenFadeTime));

        // Evaluated once here, from the active count; dead players still count toward it.
        bool isOnlyPlayer = PlayerReferenceManager.Instance.ActivePlayerCount == 1;

        int counter = 0;
        Vector3 providerTranslation = Vector3.zero;

        //assign provider provided position

        IPlayerPositionProvider provider = null;
        // Arrival layout: the boss area's group for a boss jump, otherwise the arrival group of
        // the cell holding the target. If neither exists, players fall back to the target plus
        // offsets.
        if (isTravellingToBoss)
        {
            //at boss = cell doesnt exist, position it manually

            if (GalaxyBossAreaManager.Instance != null)
            {
                provider = GalaxyBossAreaManager.Instance.ArrivalPositionGroup;
            }
        }
        else
        {
            if (GalaxyHexGridGeneration.Instance != null)
            {
                Point2Int targetCellID = CellUtilities.GetCellIDForPosition(targetPosition);
                GalaxyHexCell targetCell = GalaxyHexGridGeneration.Instance.GridCells.GetCell(targetCellID);
                if (targetCell != null)
                {
                    provider = targetCell.CentralSituation.ArrivalGroup;
                }
            }
        }
        

        PlayerReferenceManager.Instance.ForeachActivePlayer(p => {

            if(p.SessionData.State == PlayerData.PlayerState.Dead)
            {
                return;
            }

            PlayerInterface inter = p.SessionData.Interface;
            PlayerMovement playerMovement = (PlayerMovement)inter.EntityMovement;

            inter.PlayerRepresentationController.SetTrailsObjectActive(false);
            inter.InputController.CanAcceptInput = false;
            inter.InputController.Stop(true);
            Vector3 targetPositionPlayer = Vector3.zero;

            if (provider != null)
            {
                // The provider receives the player's slot among living players and the total
                // active count.
                targetPositionPlayer = provider.GetInitialPositionForPlayer(counter, PlayerReferenceManager.Instance.ActivePlayerCount);
            }
            else
            {


                if (isOnlyPlayer)
                {
                    //dont translate when no other players are present
                    targetPositionPlayer = targetPosition;
                }
                else
                {
                    targetPositionPlayer = targetPosition + (PlayerOffsetDirection[counter] * PlayerOffsetScale);

                }
            }
            

            playerMovement.ShouldClamp = false;
            playerMovement.Rigidbody.position = targetPositionPlayer;
            playerMovement.Rigidbody.velocity = Vector2.zero;
            playerMovement.Transform.position = targetPositionPlayer;

            inter.PlayerRepresentationController.SetTrailsObjectActive(true);
            counter++;
        });

        //instant translate camera
        Vector3 cameraTransform = CameraManager.Instance.TranslationTransform.position;
        // The offset is taken before the camera snaps. The background is shifted by the target
        // minus the old camera position, so it travels along with the jump.
        Vector3 offset = targetPosition - cameraTransform;
        CameraManager.Instance.ForceUpdatePositionInstant();
        
        GameObject galaxyBackground = GameObject.FindGameObjectWithTag("ProcedurallyGeneratedBackground");
        if (galaxyBackground != null)
        {
            galaxyBackground.transform.position += offset;
        }
        else
        {
            Debug.LogWarning("Portal: No background found to translate");
        }

        yield return null;
        //Force update all occlusion resources to make sure all positions are correct
        OcclusionActivationObjectManager.Instance.ForceUpdateVisibility();
        yield return null;

        PlayerReferenceManager.Instance.ForeachActivePlayer(p =>
        {
            PlayerMovement playerMovement = (PlayerMovement)p.SessionData.Interface.EntityMovement;
            p.SessionData.Interface.InputController.CanAcceptInput = true;
            playerMovement.ShouldClamp = true;
        });

        // Cleared before MoveCenter, so the wait loop further down blocks until
        // PathfindingUpdateDoneCallback runs.
        _pathfindingUpdateIsDone = false;

        //move pathfinding
        GalaxySector sector = null;
        GalaxyHexCell cell = GalaxyHexGridGeneration.Instance.GridCells.GetCell(CellUtilities.GetCellIDForPosition(targetPosition));
        if(cell != null)
        {
            sector = cell.MySector;
        }

        Vector2 centerPosition = targetPosition;

        // Without a sector, a 150 by 150 area centred on the target is used. With sector bounds of
        // (0,0) to (200,100), the area is 200 by 100 centred at (100,50).
        Vector2 size = Vector2.one * 150;
        // GalaxySector is a Unity object here, so this test is false for both null and destroyed
        // sectors.
        if(sector)
        {
            size = sector.BoundsMax - sector.BoundsMin;
            centerPosition = (sector.BoundsMax + sector.BoundsMin) / 2f;
        }

        PathfindingGridManager.MoveCenter(centerPosition, PathfindingUpdateDoneCallback, null, size.x, size.y);


        yield return this.StartCoroutine(CoroutineUtil.WaitForSecondsRealtime(TimeWhileWarpEffectActive));
        
        
        // Emission is turned off so no new particles appear before the fade to black.
        for (int i = 0; i < ps.Length; i++)
        {
            ps[i].SetEmissionActive(false);
        }

        if (TimeFromEmissionInactiveToFadeInToBlack > 0)
        {
            //fade to black a bit earlier
            yield return this.StartCoroutine(CoroutineUtil.WaitForSecondsRealtime(TimeFromEmissionInactiveToFadeInToBlack));
        }

        //fade to black
        ScreenFadeManager.Instance.FadeIn(ScreenFadeTime);

        //wait for the pathfinding update
        float pfwaitstarttime = Time.realtimeSinceStartup;
        while (!_pathfindingUpdateIsDone)
        {
            yield return null;
        }
        Debug.LogWarning("Travelling extra time spent on pathfinding : " + (Time.realtimeSinceStartup - pfwaitstarttime));


        //wait for effects to be faded in
        yield return this.StartCoroutine(CoroutineUtil.WaitForSecondsRealtime(ScreenFadeTime));

        CameraManager.Instance.MyMainCameraPostProcessingBehaviour.enabled = true;

        // The effect is parked back under this object and hidden while the screen is black.
        travelEffectInstance.SetParent(this.MyTransform);
        travelEffectInstance.gameObject.SetActive(false);

        GameObject backgroundGo = GameObject.FindGameObjectWithTag("ProcedurallyGeneratedBackground");
        if (backgroundGo != null)
        {
            // Refreshes parallax layers for the new camera position before the screen becomes
            // visible.
            ParallaxQuadPerspective[] parallaxes = backgroundGo.GetComponentsInChildren<ParallaxQuadPerspective>();

            for (int i = 0; i < parallaxes.Length; i++)
            {
                parallaxes[i].CustomUpdate();
            }
        }

        // The pre-fade callback runs while the screen is still black.
        if (onPreFadeOutCallback != null)
        {
            onPreFadeOutCallback();
            onPreFadeOutCallback = null;
        }

        // Player graphics stay hidden for the whole fade-in and reappear only after the jump event
        // has been raised.
        PlayerReferenceManager.Instance.SetAllPlayerGraphics(false);
        ScreenFadeManager.Instance.FadeOut(ScreenFadeTime);

        yield return this.StartCoroutine(CoroutineUtil.WaitForSecondsRealtime(ScreenFadeTime));

        if (GalaxySpaceJumpManager.Instance != null)
        {

            GalaxyHexCell endCell = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
            OnCellChangedByJump.Invoke(startingCell, endCell);
        }

        PlayerReferenceManager.Instance.SetAllPlayerGraphics(true);

        PlayerReferenceManager.Instance.ForeachActivePlayerInterface(pd => pd.SessionData.Interface.PlayerRepresentationController.SpawnPostTravelPrefab());
        gameState.ChangeState(typeof(NormalPlayingSubstate));

        // The flag is cleared before onDoneCallback, so the callback can start another transition
        // without hitting the guard.
        _isTransitioning = false;

        if (onDoneCallback != null)
        {
            onDoneCallback();
            onDoneCallback = null;
        }

        //Send event that we are done
        PlayerReferenceManager.Instance.OnTravelToPositionDone.Invoke();
    }

    /// <summary>
    /// Completion callback passed to MoveCenter; it releases the wait loop in TravelCoroutine.
    /// </summary>
    private void PathfindingUpdateDoneCallback()
    {
        _pathfindingUpdateIsDone = true;
    }
    #endregion
}
