/*
 * Persistent singleton that decides how the mouse cursor is drawn. It uses effect objects that
 * follow the mouse, or, when the quality level is below MinQualityLevel, a hardware cursor through
 * CustomCursorManager. Callers set a true mode with SetCursorMode and an auxiliary mode with
 * SetAuxilliaryCursorMode, and the auxiliary mode only shows while the true mode is None.
 * UseCursorEffects toggles the effect camera, the overlay canvas and the following parent. Start
 * fixes whether effects are enabled and colors the gameplay cursor in the keyboard player's ship
 * color, and it recolors the cursor when the game leaves loading for the lobby.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomCursorEffectsManager : SingletonBehaviour
{
    public enum CursorMode
    {
        None,
        UI,
        Gameplay
    }


    private static CustomCursorEffectsManager _instance;
    public static CustomCursorEffectsManager Instance
    {
        get
        {
            Initialize();
            return _instance;
        }
    }

    public static string ResourcePath = "CustomCursorEffectsManager";
    public override void SInitialize()
    {
        Initialize();
    }
    /// <summary>
    /// Returns the existing instance, else one found in the scene, else a copy of the prefab loaded
    /// from Resources at ResourcePath.
    /// </summary>
    public static void Initialize()
    {
        if (!_instance)
        {
            _instance = FindObjectOfType<CustomCursorEffectsManager>();
            if (_instance == null)
            {
                _instance = ((GameObject)Instantiate(Resources.Load(ResourcePath))).GetComponent<CustomCursorEffectsManager>();
            }
        }
    }

    public FollowMouseAdvanced CursorEffectParentObject;
    public GameObject CursorEffectCameraObject;
    public GameObject CursorEffectOverlayCanvasObject;

    public RectTransform CursorTransform;
    public GameObject CursorUI;
    public GameObject CursorGameplay;
    
    [Header("Initial")]
    [SerializeField]
    private bool _useCursorEffects;
    //state when this shouldnt be enabled (i.e. slow computer)
    private bool _isEnabled;
    /// <summary>
    /// The setter reapplies object activation only when the value actually changes.
    /// </summary>
    public bool UseCursorEffects
    {
        get { return _useCursorEffects; }
        set
        {
            if (_useCursorEffects != value)
            {
                _useCursorEffects = value;
                SetupCursorEffectsActive();
            }
        }
    }

    public CursorMode TrueCursorMode { get; protected set; }
    public CursorMode AuxilliaryCursorMode { get; protected set; }
    
    
    [Header("Edit-Time")]
    public bool CanUseCursorEffects = true;
    public bool UsePlayerColorForCursorGameplay = true;
    /// <summary>
    /// Pixels-per-unit at which CursorTransform has scale 1; LateUpdate scales it by the ratio of
    /// the current value to this one.
    /// </summary>
    public float DefaultPPUScale = 42.74646f;
    /// <summary>
    /// -1 never matches a real ppu, so the first LateUpdate always applies the scale.
    /// </summary>
    private float _lastPPU = -1;
    public int MinQualityLevel = 2;

    public void SetAuxilliaryCursorMode(CursorMode mode)
    {
        AuxilliaryCursorMode = mode;
        if (TrueCursorMode == CursorMode.None)
        {
            SetupCursorObjects(AuxilliaryCursorMode);
        }
    }
    
    public void SetCursorMode(CursorMode mode)
    {
        TrueCursorMode = mode;
        SetupCursorObjects(mode);
    }

    private void SetupCursorObjects(CursorMode mode)
    {
        if (_isEnabled)
        { 
            // When one object serves both modes, it stays active for any mode but None.
            if (CursorGameplay == CursorUI)
            {
                CursorGameplay.SetActive(mode != CursorMode.None);
            }        
            else
            {
                CursorGameplay.SetActive(mode == CursorMode.Gameplay);
                CursorUI.SetActive(mode == CursorMode.UI);
            }
        }
        else
        {
            CursorGameplay.SetActive(false);
            CursorUI.SetActive(false);
            // The hardware fallback maps Gameplay to cursor 0 and UI to cursor 1. None maps to -1,
            // which CustomCursorManager treats as clearing the cursor, and the cursor is hidden.
            int handlerindex = mode == CursorMode.Gameplay ? 0 : mode == CursorMode.UI ? 1 : -1;
            CustomCursorManager.Instance.SetCursor(handlerindex);
            CustomCursorManager.Instance.SetCursorVisibility(handlerindex >= 0);
        }
    }

    private void SetupCursorEffectsActive()
    {
        // Turning effects off always applies; turning them on applies only when
        // CanUseCursorEffects is set.
        if (CanUseCursorEffects || !_useCursorEffects)
        {
            if (_useCursorEffects)
            {
                // Moves the parent toward the mouse before it is activated.
                CursorEffectParentObject.UpdatePosition();
            }
            CursorEffectParentObject.gameObject.SetActive(_useCursorEffects);
            CursorEffectCameraObject.SetActive(_useCursorEffects);
            CursorEffectOverlayCanvasObject.SetActive(_useCursorEffects);
        }
    }

    public void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        // The first instance survives scene loads, and any later one destroys its own GameObject.
        if (_instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Debug.LogWarning("Duplicate CustomCursorEffectsManager, deleting the second one");
            Destroy(gameObject);
        }
    }

	// Use this for initialization
	void Start ()
	{
	    // _isEnabled stays false until this runs, so mode calls made earlier take the
	    // hardware-cursor path.
	    _isEnabled = MinQualityLevel <= QualitySettings.GetQualityLevel();
	    if (_isEnabled)
	    {
	        SetupCursorEffectsActive();
	        if (CursorTransform)
	        {
	            // The effect cursor replaces the hardware one, so the system cursor is hidden.
	            // OnApplicationFocus hides it again when focus returns.
	            CustomCursorManager.Instance.SetCursorVisibility(false);
	        }

	        ColorCursorInPlayerColor();
	    }
        

	    PlayerReferenceManager.Instance.OnGameStateChangedTunnelEvent.AddListener(OnGameStateChangedListener);
	}

    private void OnGameStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
    {
        if (_isEnabled)
        {
            if (GameStateLoading.CameFromOrIsLoading(oldState))
            {
                if (newState is GameStateLobby)
                {
                    ColorCursorInPlayerColor();
                }
            }
        }
    }

    private void ColorCursorInPlayerColor()
    {
        if (UsePlayerColorForCursorGameplay)
        {
            int keyboardPlayerNumber = InputManager.KeyboardPlayerNumber;
            if (keyboardPlayerNumber >= 0)
            {
                // A negative KeyboardPlayerNumber skips coloring; otherwise the number indexes
                // ShipTrailColors directly.
                Color keyboardPlayerColor = ShipDataManager.Instance.ShipTrailColors[keyboardPlayerNumber];
                CursorGameplay.GetComponent<ColorShiftControl>().SetColor(keyboardPlayerColor);
            }
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus && _isEnabled && CursorTransform)
        {
            CustomCursorManager.Instance.SetCursorVisibility(false);
        }
    }
    // Update is called once per frame
    void LateUpdate ()
	{
	    if (_isEnabled)
	    {
	        if (CursorTransform)
	        {
	            Vector3 mousePos = Input.mousePosition;
	            mousePos.z = CursorTransform.position.z;
	            CursorTransform.position = mousePos;
	        }

	        float ppu = DefaultPPUScale;
	        if (CameraManager.RawInstance != null)
	        {
	            // Without a CameraManager the default is kept, which gives scale 1.
	            ppu = CameraManager.Instance.ZeroZPPU();
	        }
	        if (ppu != _lastPPU)
	        {
	            // Example: a ppu of 85.49292 gives a scale of 2.
	            CursorTransform.localScale = Vector3.one * (ppu / DefaultPPUScale);
	            _lastPPU = ppu;
	        }
	    }
	}
}
