/*
 * Runs a follow camera that eases a translation transform toward a weighted centre of player
 * targets, weighted transform targets and fading dead-player targets, while a child camera holds
 * the Z distance. FixedUpdate calls UpdatePosition only in Follow mode. Custom positioning instead
 * moves the translation transform in a coroutine, and a hard override replaces the computed target
 * point. Player state and spawn events rebuild the player target list, and when no live player
 * remains the last target point is cached. The static Instance is found lazily and cleared on
 * destroy, and changes to distance or field of view refresh a cached frustum rectangle used for
 * clamping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

public class CameraManager : MonoBehaviour
{
    [System.Serializable]
    public struct TransformWeightPair
    {
        public Transform T;
        public float W;
    }

    [System.Serializable]
    public class FakeTargetData
    {
        public int PlayerID;
        public Vector3 StartPosition;
        public float CurrentLerpTime;
    }

    private static CameraManager _instance;

    /// <summary>
    /// Returns the stored instance without falling back to a scene search, so it stays null until
    /// Awake or Instance has filled it.
    /// </summary>
    public static CameraManager RawInstance { get { return _instance; } }

    public static CameraManager Instance
    {
        get
        {
            // Searches the scene lazily, so a caller can get the manager even before its Awake has
            // run.
            if (_instance == null)
                _instance = FindObjectOfType<CameraManager>();
            return _instance;
        }
    }

    private void OnDestroy()
    {
        // Only the registered instance unsubscribes and clears the shared lists, so destroying a
        // duplicate manager leaves the live one alone.
        if(_instance == this)
        {
            // Checks RawInstance so teardown does not start a scene search for a player reference
            // manager that is already gone.
            if (PlayerReferenceManager.RawInstance != null)
            {
                PlayerReferenceManager.Instance.OnPlayerStateChange.RemoveListener(OnPlayerStateChangeListener);
                PlayerReferenceManager.Instance.OnPlayerEntitySpawned.RemoveListener(OnPlayerEntitySpawnedListener);
                RuntimeGraphicsSettings.Instance.OnGammaChanged.RemoveListener(OnGammaChangedListener);
            }
            Targets.Clear();
            AlternativeTargets.Clear();
            FakeTargets.Clear();
            _instance = null;
        }
    }

    public static Camera MainCamera
    {
        get
        {
            if (Instance == null)
            {
                Debug.LogError("CameraManager not found");
                return Camera.main;
            }
            return Instance.MyCamera;
        }
    }

    /// <summary>
    /// Scene default Z distance computed by RefreshZPositionCache, which ResetZPosition restores.
    /// </summary>
    private float _zDistanceCache;

    private float _baseZDistance;

    /// <summary>
    /// Setting the distance also marks it as modified and rebuilds the frustum size for the new
    /// distance.
    /// </summary>
    public float BaseZDistance
    {
        get { return _baseZDistance; }
        set
        {
            _baseZDistance = value;
            IsBaseZDistanceModified = true;
            _frustrumRect = GetFrustrum();
        }
    }

    public bool IsBaseZDistanceModified { get; private set; }

    public float FieldOfView
    {
        get { return MyCamera.fieldOfView; }
        set
        {
            MyCamera.fieldOfView = value;
            _frustrumRect = GetFrustrum();
        }
    } 
    
    private Rect _frustrumRect;

    private bool _frustrumCalculated;

    /// <summary>
    /// The size is cached until the distance or field of view changes, but the centre is moved to
    /// the translation transform on every read, so callers always get the current view area.
    /// </summary>
    public Rect Frustrum
    {
        get
        {
            if (!_frustrumCalculated)
            {
                _frustrumRect = GetFrustrum();
            }

            _frustrumRect.center = TranslationTransform.position;

            return _frustrumRect;
        }
    }

    /// <summary>
    /// Beyond this distance from the target point the camera snaps. Within it, distance divided by
    /// MaxDistance is the input to SpeedFactorByDistance.
    /// </summary>
    public float MaxDistance;

    public float BaseSpeed;

    public AnimationCurve SpeedFactorByDistance;

    #region Serialized Fields
    [Header("Camera Mode")]
    public CameraMode CurrentCameraMode;

    public Camera MyCamera;

    public PostProcessingBehaviour MyMainCameraPostProcessingBehaviour;

    public PPFXData CurrentPPFXData;

    public AnimationCurve FakeTargetLerpCurve;
    [Header("Fake Player Dead Targets")]
    public float FakeTargetLerpTime = 1f;
    public List<FakeTargetData> FakeTargets = new List<FakeTargetData>();


    [Header("Custom Positioning Camera Mode")] 
    public AnimationCurve CustomPositionLerpCurve;
    public float CustomPositionTime = 0.5f;
    public Vector3 CustomPositionTarget;
    public bool CustomPositionUnscaledTime;
    public Vector3 CustomPositionOldTarget;
    [Header("Runtime")] 
    public Vector3 CachedTargetPosition = Vector3.zero;
    public bool UseCachedTargetPosition = false;

    private Vector3 _targetPosition;

    /// <summary>
    /// Multiplier on follow speed. It follows HardPositionOverrideSmoothCurve after each override
    /// toggle and goes back to 1 when the smoothing ends.
    /// </summary>
    private float _baseSpeedScaler = 1;

    // HARD POSITION OVERRIDE

    [SerializeField]
    private bool _hardPositionOverride;

    public float HardPositionOverrideSmoothTime = 2;
    public AnimationCurve HardPositionOverrideSmoothCurve = AnimationCurve.Linear(0, 0, 1, 1);

    public bool HardPositionOverride
    {
        get { return _hardPositionOverride; }
        // Every assignment, even of an unchanged value, stops any running smoothing and starts it
        // again.
        set
        {
            _hardPositionOverride = value;
            if(_hardPositionOverrideSmoothing != null)
                StopCoroutine(_hardPositionOverrideSmoothing);
            _hardPositionOverrideSmoothing = StartCoroutine(HardPositionOverrideSmoothing());
        }
    }

    private Coroutine _hardPositionOverrideSmoothing;

    public Vector3 HardPositionOverrideVector;

    [HideInInspector]
    public Transform TranslationTransform;

    [HideInInspector]
    public Transform CameraTransform;

    public List<TargetInterface> Targets = new List<TargetInterface>();

    /// <summary>
    /// Transform targets with explicit weights. ReformTargets does not rebuild them, so they stay
    /// until RemoveTarget or destroy.
    /// </summary>
    private List<TransformWeightPair> AlternativeTargets = new List<TransformWeightPair>();
    #endregion

    /// <summary>
    /// Invoked at the start of each position update, before any target is read.
    /// </summary>
    public SafeEvent OnBeforeCameraCalculation = new SafeEvent();

    public float ZeroZPPU()
    {
        // Screen-space x distance between the world origin and one unit to its right, which is the
        // screen pixels per world unit at that depth.
        return (MyCamera.WorldToScreenPoint(Vector3.right) - MyCamera.WorldToScreenPoint(Vector3.zero)).x;
    }

    public Vector3 PlayerPosition
    {
        get
        {
            Vector3 ret = TranslationTransform.position;
            ret.z = 0;
            return ret;
        }
    }

    public Vector2 GetMousePositionXY(Vector2 screenPointPosition)
    {
        if (MyCamera.orthographic)
            return MyCamera.ScreenToWorldPoint(screenPointPosition);
        else
        {
            Ray r = MyCamera.ScreenPointToRay(screenPointPosition);
            // Factor that brings the ray's origin z to zero, so the result lies on the Z = 0
            // plane. For example, origin z -10 and direction z 0.5 give m = 20.
            float m = -r.origin.z / r.direction.z;
            return r.origin + r.direction*m;
        }
    }

    /// <summary>
    /// Animates back to the position saved by GoToCustomPosition, but leaves CurrentCameraMode
    /// unchanged, so follow mode resumes only when the mode is set elsewhere.
    /// </summary>
    public void ReturnFromCustomPosition(float time, bool unscaledTime)
    {
        CustomPositionUnscaledTime = unscaledTime;
        CustomPositionTime = time;
        CustomPositionTarget = CustomPositionOldTarget;
        // The coroutine is started by name so that StopCoroutine with the same name can cancel a
        // running move before the restart.
        StopCoroutine("CustomPositionCRT");
        StartCoroutine("CustomPositionCRT");
    }

    public void GoToCustomPosition(Vector3 targetPosition, float time, bool unscaledTime)
    {
        CustomPositionUnscaledTime = unscaledTime;
        CustomPositionTime = time;
        // Saved for ReturnFromCustomPosition and StopCustomPositionInstant.
        CustomPositionOldTarget = TranslationTransform.position;
        CustomPositionTarget = targetPosition;
        // Keeps the current Z so that only X and Y move.
        CustomPositionTarget.z = TranslationTransform.position.z;
        // Leaving Follow mode stops FixedUpdate from running follow logic that would fight the
        // move.
        CurrentCameraMode = CameraMode.CustomPositioning;
        StopCoroutine("CustomPositionCRT");
        StartCoroutine("CustomPositionCRT");
    }

    public void StopCustomPositionInstant(bool restoreToOldTarget = true)
    {
        StopCoroutine("CustomPositionCRT");
        if (restoreToOldTarget)
            TranslationTransform.position = CustomPositionOldTarget;
        CurrentCameraMode = CameraMode.Follow;
    }

    /// <summary>
    /// Reads start and end once, so changing CustomPositionTarget later does not affect a running
    /// move. The final assignment lands exactly on end, because the loop exits before t/time
    /// reaches 1. A time of zero or less skips the loop and jumps at once.
    /// </summary>
    IEnumerator CustomPositionCRT()
    {
        var t = 0f;
        var start = TranslationTransform.position;
        var end = CustomPositionTarget;
        while (t < CustomPositionTime)
        {
            TranslationTransform.position = Vector3.Lerp(start, end, CustomPositionLerpCurve.Evaluate(t / CustomPositionTime));
            t += CustomPositionUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            yield return null;
        }
        TranslationTransform.position = end;
    }
    void Awake()
    {
        // A second manager does not replace the stored instance.
        if(_instance == null)
            _instance = this;
        TranslationTransform = transform;
        if(MyCamera == null)
            MyCamera = GetComponentInChildren<Camera>();
        if (MyMainCameraPostProcessingBehaviour == null)
            MyMainCameraPostProcessingBehaviour = MyCamera.GetComponent<PostProcessingBehaviour>();
        CameraTransform = MyCamera.transform;

        // Runs after CameraTransform is assigned, because it writes the camera's Z.
        RefreshZPositionCache();

        // A mask of 0 lets no layer receive mouse events from this camera.
        MyCamera.eventMask = 0;
    }

    /// <summary>
    /// Subscribes to events and seeds Targets with every active player that is not dead. Unlike
    /// ReformTargets, this seeding does not exclude Down players.
    /// </summary>
    void Start ()
    {
        PlayerReferenceManager.Instance.OnPlayerStateChange.AddListener(OnPlayerStateChangeListener);
        PlayerReferenceManager.Instance.ForeachActivePlayer(pdata =>
        {
            var sessionData = pdata.SessionData;
            if (sessionData.State != PlayerData.PlayerState.Dead)
                AddTarget(sessionData.Interface);
        });
        PlayerReferenceManager.Instance.OnPlayerEntitySpawned.AddListener(OnPlayerEntitySpawnedListener);
        RuntimeGraphicsSettings.Instance.OnGammaChanged.AddListener(OnGammaChangedListener);
    }

    public void RefreshZPositionCache()
    {
        float zDistanceCache;

        // The lobby looks up camera data with a null biome. Other scenes use the current galaxy's
        // biome ID, or an empty ID when there is no galaxy data.
        if (SceneDataManager.Instance.IsLobbyScene())
        {
            zDistanceCache = CameraSettingsDataManager.GetCameraData(null).CameraDistance;
        }
        else
        {
            string biomeId = string.Empty;
            if (GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData != null)
            {
                biomeId = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID;
            }

            zDistanceCache = CameraSettingsDataManager.GetCameraData(biomeId).CameraDistance;
        }

        // Scales the distance by the default aspect over the current aspect, with the current
        // aspect capped at the limited aspect. For example, a distance of 20 with default 1.78 and
        // camera aspect 1.5 becomes about 23.7, so narrower screens sit farther out. Wider screens
        // than the limit are treated as the limit.
        _zDistanceCache = zDistanceCache * CameraSettingsDataManager.Instance.ZCacheDefaultCameraAspect / 
                          Mathf.Min(MyCamera.aspect, CameraSettingsDataManager.Instance.ZCacheLimitedCameraAspect);
        // setup camera:
        var camPos = CameraTransform.position;
        camPos.z = _zDistanceCache;
        CameraTransform.position = camPos;
        // Moves BaseZDistance to the new cache and clears the modified flag, which drops any
        // current distance override.
        ResetZPosition();
    }

    public void SetCurrentPPFXData(PPFXData data)
    {
        CurrentPPFXData = data;
        // Gamma is applied before the camera setup so the setup uses the runtime setting.
        CurrentPPFXData.Gamma = RuntimeGraphicsSettings.Instance.Gamma;
        CurrentPPFXData.SetupMainCamera(MyCamera);
    }

    void OnGammaChangedListener(float value)
    {
        if (CurrentPPFXData != null)
            CurrentPPFXData.Gamma = value;
        else
            Debug.LogError("CurrentPPFXData is null!");
    }

    void OnPlayerEntitySpawnedListener(PlayerData data)
    {
        ReformTargets();
    }

    public void ResetZPosition()
    {
        BaseZDistance = _zDistanceCache;
        // The BaseZDistance setter raises the modified flag, so this line must come after it to
        // clear the flag.
        IsBaseZDistanceModified = false;
    }

    void OnPlayerStateChangeListener(PlayerData data, PlayerData.PlayerState oldState, PlayerData.PlayerState newState)
    {
        // Only a change from alive to dead adds a fake target. It starts at the player's last
        // position and drifts toward the remaining targets, so the camera does not jump when a
        // player is removed.
        if (oldState != PlayerData.PlayerState.Dead && newState == PlayerData.PlayerState.Dead)
        {
            FakeTargets.Add(new FakeTargetData()
            {
                CurrentLerpTime = 0,
                PlayerID = data.PlayerID,
                StartPosition = data.SessionData.Interface.Position
            });
            ReformTargets();
        }
        else
        {
            // Any state other than Dead drops that player's fake targets. The loop walks backwards
            // so removals don't skip entries.
            if (newState != PlayerData.PlayerState.Dead)
            {
                for (int i = FakeTargets.Count - 1; i >= 0; i--)
                {
                    if (FakeTargets[i].PlayerID == data.PlayerID)
                    {
                        FakeTargets.RemoveAt(i);
                    }
                }
            }
            ReformTargets();
        }
    }

    private Rect GetFrustrum()
    {
        // Marks the size as cached for the Frustrum getter.
        _frustrumCalculated = true;

        Vector2 halves = Vector2.zero;

        // Half height comes from the vertical field of view at distance -BaseZDistance. For
        // example, distance -20 and FOV 60 give 20 × tan 30° ≈ 11.5, and the half width is that
        // times the aspect.
        halves.y = -BaseZDistance * Mathf.Tan(MyCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        halves.x = halves.y * MyCamera.aspect;

        return new Rect((Vector2) TranslationTransform.position - halves, halves * 2);
    }

    void OnDrawGizmosSelected()
    {
        if (TranslationTransform == null)
        {
            // Runs Awake in the editor so the transforms and camera exist before drawing.
            Awake();
        }
        float height = 2.0f * -BaseZDistance * Mathf.Tan(MyCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float width = height * MyCamera.aspect;
        Vector2 halves = new Vector2(width/2, height/2);

        GizmoUtilities.DrawCircle(_targetPosition, 1f, Color.white);
        GizmoUtilities.DrawRect((Vector2)TranslationTransform.position - halves, (Vector2)TranslationTransform.position + halves, Color.white);
    }

    public void AddTarget(TargetInterface target)
    {
        Targets.Add(target);
        // Adding a player target leaves cached mode, so the centre is computed again.
        UseCachedTargetPosition = false;
    }

    public void AddTarget(Transform target, float weight)
    {
        TransformWeightPair transformWeightPair = new TransformWeightPair()
        {
            T = target, W = weight
        };

        AlternativeTargets.Add(transformWeightPair);
    }

    public void RemoveTarget(Transform target)
    {
        // Removes only the first entry with the transform, so a transform added twice needs two
        // removals.
        for (var index = 0; index < AlternativeTargets.Count; index++)
        {
            if (AlternativeTargets[index].T == target)
            {
                AlternativeTargets.RemoveAt(index);
                break;
            }
        }
    }

    void ReformTargets()
    {
        // Rebuilds the list from scratch and skips players with no interface or in the Dead or
        // Down state.
        Targets.Clear();
        PlayerReferenceManager.Instance.ForeachActivePlayer(data =>
        {
            PlayerInterface playerInterface = data.SessionData.Interface;
            if (playerInterface != null 
                && data.SessionData.State != PlayerData.PlayerState.Dead
                && data.SessionData.State != PlayerData.PlayerState.Down)
            {
                AddTarget(playerInterface);
            }
        });

        // With no live players the camera holds its last computed point. While cached, transform
        // and fake targets are ignored.
        if (Targets.Count == 0)
        {
            UseCachedTargetPosition = true;
            CachedTargetPosition = _targetPosition;
        }
    }

    public void ForceInstantCameraTranslationPosition(Vector3 position)
    {
        // Assigns the transform here too, so this can run before Awake.
        if (!TranslationTransform)
            TranslationTransform = transform;
        TranslationTransform.position = position;
    }

    public void ForceUpdatePositionInstant()
    {
        UpdatePosition(true);
    }
    void UpdatePosition(bool isInstant = false)
    {
        OnBeforeCameraCalculation.Invoke();
        // Starts from zero. The loops below add weighted positions, and the sum is divided by the
        // total weight later.
        _targetPosition = Vector2.zero;
        if (Targets != null)
        {
            // Calculate target position:
            if (HardPositionOverride)
            {
                _targetPosition = HardPositionOverrideVector;
            }
            else if (UseCachedTargetPosition)
            {
                _targetPosition = CachedTargetPosition;
            }
            else
            {
                // The bounds start inverted so the first player target sets both. Only player
                // targets widen them.
                Vector2 cam_bounds_max = Vector2.one * float.MinValue;
                Vector2 cam_bounds_min = Vector2.one * float.MaxValue;
                float weight = 0;
                if (Targets.Count > 0)
                {
                    for (int i = 0; i < Targets.Count; i++)
                    {
                        if (Targets[i] != null)
                        {
                            weight += 1f;
                            cam_bounds_max = Vector2.Max(cam_bounds_max, Targets[i].Position);
                            cam_bounds_min = Vector2.Min(cam_bounds_min, Targets[i].Position);
                            // Each player adds weight 1 at its position, pushed along its facing
                            // by the aim focus scale.
                            _targetPosition += Targets[i].Position + (RuntimeGameplaySettings.Instance.CameraAimFocusScaleValue * Targets[i].Facing);
                        }
                    }
                }

                if (AlternativeTargets.Count > 0)
                {
                    for (int i = 0; i < AlternativeTargets.Count; i++)
                    {
                        var targetPair = AlternativeTargets[i];
                        // Destroyed or zero-weight transforms are skipped.
                        if (targetPair.T != null && targetPair.W != 0)
                        {
                            weight += targetPair.W;
                            _targetPosition += targetPair.T.position*targetPair.W;
                        }
                    }
                }

                if (FakeTargets.Count > 0)
                {
                    // Fake targets drift toward the weighted centre of the targets counted so far.
                    // Each one still alive adds weight 1.
                    Vector3 targetPositionSoFar = _targetPosition;
                    if(weight > 0)
                    {
                        targetPositionSoFar = targetPositionSoFar / weight;
                    }
                   
                    Vector3 totalFakeTargetsPosition = Vector3.zero;
                    for (int i = FakeTargets.Count - 1; i >= 0; i--)
                    {
                        var fakeTarget = FakeTargets[i];
                        // Expired entries are removed. The others advance by one fixed step per
                        // update.
                        if (fakeTarget.CurrentLerpTime > FakeTargetLerpTime)
                        {
                            FakeTargets.RemoveAt(i);
                        }
                        else
                        {
                            totalFakeTargetsPosition +=
                                Vector3.Lerp(fakeTarget.StartPosition, targetPositionSoFar,
                                    FakeTargetLerpCurve.Evaluate(fakeTarget.CurrentLerpTime / FakeTargetLerpTime));
                            fakeTarget.CurrentLerpTime += Time.fixedDeltaTime;
                        }
                    }
                    if (FakeTargets.Count > 0)
                    {
                        _targetPosition += totalFakeTargetsPosition;
                        weight += FakeTargets.Count;
                    }
                }
                
                // For example, players at (0,0) and (4,0) with no facing offset, plus a transform
                // at (10,0) with weight 2, give (0 + 4 + 20) / 4 = 6 on x.
                if (weight > 0)
                {
                    _targetPosition /= weight;
                }

                Vector2 halfFrustrumSizes = Frustrum.size/2f;
                halfFrustrumSizes += PlayerMovementRestrictionManager.Instance.CameraPadding;

                // Clamps the target so player targets stay inside the view shrunk by padding. When
                // players span wider than the view, the max-side bound wins. With no player
                // targets the bounds stay at the float extremes and nothing is clamped.
                _targetPosition = Vector2.Max( Vector2.Min(cam_bounds_min + halfFrustrumSizes, _targetPosition),
                                                cam_bounds_max - halfFrustrumSizes);
            }

            // Calculate Z position:
            float targetZDist = BaseZDistance;
            _targetPosition.z = 0;
            
            #region Soft Move Camera

            Vector2 cameraMoveVector = _targetPosition - TranslationTransform.position;
            
            float cameraZMoveAmount = targetZDist - CameraTransform.position.z;
            
            // Apply soft movement:
            float manhattanDistance = cameraMoveVector.sqrMagnitude;
            Vector3 movedPosition = TranslationTransform.position;
            
            if (isInstant || manhattanDistance > MaxDistance*MaxDistance)
            {
                movedPosition = _targetPosition;
            }
            else
            {
                float reformDistance = Mathf.Sqrt(manhattanDistance);
                float speedFactor = SpeedFactorByDistance.Evaluate(reformDistance / MaxDistance);
                // Speed is BaseSpeed times the curve factor times the override scaler. For
                // example, BaseSpeed 10, factor 0.5 and scaler 1 give 5 units per second.
                float currentSpeed = BaseSpeed * speedFactor * _baseSpeedScaler;
                // One fixed step of movement. With 5 units per second and a step of 0.02 this is
                // 0.1 units, and the camera snaps if this overshoots the remaining distance.
                float currentMagnitude = currentSpeed * Time.fixedDeltaTime;
                // Z eases toward BaseZDistance by the same step size in its own direction. Z eases
                // only in this branch, because the snap branch sets it directly.
                float cameraZMoveAmountMagnitude = Mathf.Sign(cameraZMoveAmount) * currentMagnitude;
                if (currentMagnitude > reformDistance)
                    movedPosition = _targetPosition;
                else
                    movedPosition = (Vector2)_targetPosition - cameraMoveVector.normalized * (reformDistance - currentMagnitude);

                if (Mathf.Abs(cameraZMoveAmountMagnitude) < Mathf.Abs(cameraZMoveAmount))
                {
                    targetZDist = cameraZMoveAmountMagnitude + CameraTransform.position.z;
                }
            }

            #endregion

            // The child camera carries the Z distance. The translation transform is always set
            // with Z zero.
            Vector3 position = CameraTransform.position;
            position.z = targetZDist;
            CameraTransform.position = position;
            TranslationTransform.position = movedPosition;
        }
    }

    void FixedUpdate()
    {
        // Follow runs in FixedUpdate, matching the fixedDeltaTime used for step sizes and fake
        // target timers.
        if (CurrentCameraMode == CameraMode.Follow)
            UpdatePosition();
    }

    /// <summary>
    /// Ramps the speed scaler along the curve over the smooth time in scaled time, then restores 1.
    /// For example, the default linear curve with 2 seconds gives 0.5 after one second.
    /// </summary>
    IEnumerator HardPositionOverrideSmoothing()
    {
        float startTime = Time.time;
        while (Time.time - startTime < HardPositionOverrideSmoothTime)
        {
            _baseSpeedScaler = HardPositionOverrideSmoothCurve.Evaluate((Time.time - startTime) /
                                                                        HardPositionOverrideSmoothTime);
            yield return null;
        }

        _baseSpeedScaler = 1;
        _hardPositionOverrideSmoothing = null;
    }
}
