/*
 * Classifies play as exploration, engaged or post-engaged, driven by AggroManager's engaged threat
 * level. Threat at or above EngageThreatThreshold engages from exploration or post-engaged.
 * Engaged drops to post-engaged only when threat crosses down to DisengageThreatThreshold, and a
 * timed coroutine then returns to exploration after PostEngageHoldTime unless threat rises again
 * first. Every change goes through CurrentState, which stops that coroutine when post-engaged is
 * left and then raises OnStateChanged. The single instance is found in the scene or instantiated
 * from a Resources prefab.
 */
using System.Collections;
using UnityEngine;

public enum PlayerEngagementStateType {
    Exploration,
    Engaged,
    PostEngaged
}

public class PlayerEngagementRuntimeManager : SingletonBehaviour {
    public static string ResourcePath = "PlayerEngagementRuntimeManager";

    #region Private Static Members
    private static PlayerEngagementRuntimeManager _instance;
    private const float RECHECK_TIME = 0.1f;
    private WaitForSeconds _wfs;
    #endregion

    #region Public Static Members
    public float DisengageThreatThreshold;
    private WaitForSeconds _wfsPostEngageHoldTime;
    #endregion

    #region Public Members
    [SerializeField]
    protected PlayerEngagementStateType _currentState;
    public float EngageThreatThreshold = 4f;
    public float PostEngageHoldTime = 2;
    public SafeEvent<PlayerEngagementStateType, PlayerEngagementStateType> OnStateChanged = new SafeEvent<PlayerEngagementStateType, PlayerEngagementStateType>();
    #endregion  

    
    #region Public Properties
    public static PlayerEngagementRuntimeManager RawInstance {
        get {
            return _instance;
        }
    }

    public static PlayerEngagementRuntimeManager Instance {
        get {
            if (_instance == null)
                Initialize();
            return _instance;
        }
    }

    public PlayerEngagementStateType CurrentState {
        get {
            return _currentState;
        }
        // Setting the current value does nothing; otherwise the local handler runs before outside
        // listeners see the change.
        set {
            if (value != this._currentState) {
                PlayerEngagementStateType oldState = this._currentState;
                this._currentState = value;
                LocalOnStateChanged(oldState, _currentState);
                OnStateChanged.Invoke(oldState, _currentState);
            }
        }
    }

    /// <summary>
    /// True in both Engaged and PostEngaged.
    /// </summary>
    public bool IsEngaged {
        get {
            return this._currentState != PlayerEngagementStateType.Exploration;
        }
    }
    #endregion

    #region Private Hidden
    private void OnEnable() {
        AggroManager.OnEngagedThreatLevelChanged.AddListener(OnEngagedLevelChanged);
    }

    void LocalOnStateChanged(PlayerEngagementStateType oldState, PlayerEngagementStateType currentState) {

        if (oldState == PlayerEngagementStateType.PostEngaged && currentState != PlayerEngagementStateType.PostEngaged) {
            // Stopped by the same string name that StartCoroutine used, so leaving PostEngaged
            // early, for example by re-engaging, cancels the pending return to Exploration.
            StopCoroutine("TimedCheck");
        }

    }

    void OnEngagedLevelChanged(float oldValue, float newValue) {
        
        if (CurrentState == PlayerEngagementStateType.Exploration) {
            if (newValue >= EngageThreatThreshold) {
                CurrentState = PlayerEngagementStateType.Engaged;
                
            }
        }
        else if (CurrentState == PlayerEngagementStateType.Engaged) {
            
            // Only a downward crossing counts. Example with a threshold of 1: a change from 3 to 1
            // triggers it, a change from 1 to 0.5 does not.
            if (oldValue > DisengageThreatThreshold && newValue <= DisengageThreatThreshold) {

                CurrentState = PlayerEngagementStateType.PostEngaged;
                StartCoroutine("TimedCheck");
            }
        }
        else if (CurrentState == PlayerEngagementStateType.PostEngaged) {
            if( newValue >= EngageThreatThreshold) {
                CurrentState = PlayerEngagementStateType.Engaged;
            }
        }
        else {
            Debug.LogError("Unhandled state " + CurrentState, gameObject);
        }
    }

    /// <summary>
    /// The wait is created on first run, so the hold length is whatever PostEngageHoldTime was at
    /// that moment.
    /// </summary>
    IEnumerator TimedCheck() {

        #region Cached References
        if (_wfsPostEngageHoldTime == null) {
            _wfsPostEngageHoldTime = new WaitForSeconds(PostEngageHoldTime);
        }
        #endregion

        yield return _wfsPostEngageHoldTime;

        // Re-checked after the wait because the state may have changed meanwhile.
        if (CurrentState == PlayerEngagementStateType.PostEngaged) {
            CurrentState = PlayerEngagementStateType.Exploration;
        }

    }
    #endregion

    #region Initialization
    /// <summary>
    /// Uses an instance already in the scene if there is one, otherwise instantiates the prefab at
    /// ResourcePath.
    /// </summary>
    public static void Initialize() {

        if ( _instance == null ) {
            _instance = GameObject.FindObjectOfType<PlayerEngagementRuntimeManager>();
            if (_instance == null) {
                _instance = (GameObject.Instantiate(Resources.Load( ResourcePath ) as GameObject)).GetComponent<PlayerEngagementRuntimeManager>();
            }
        }
    }

    public override void SInitialize() {
        Initialize();
    }

    /// <summary>
    /// Copies the hold time and engage threshold from the current biome's data.
    /// </summary>
    public void Setup() {
        GalaxyBiomeAudioData AudioData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.AudioData;
        PostEngageHoldTime = AudioData.PlayerEngagementPostEngageHoldTime;
        EngageThreatThreshold = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.EngageThreatThreshold;
    }
    #endregion


    #region MonoBehaviour Callbacks
    private void Awake() {
        if (_instance == null) {
            _instance = this;
        } else if (_instance != this) {
            Debug.LogWarning("Duplicate PlayerEngagementRuntimeManager found, destroying this one");
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Removes the listener added in OnEnable.
    /// </summary>
    void OnDestroy() {
        AggroManager.OnEngagedThreatLevelChanged.RemoveListener(OnEngagedLevelChanged);
        if (_instance == this) {
            _instance = null;
        }
    }
    #endregion
}
