/*
 * Persistent state machine for the whole game: a singleton that is found in the scene or
 * instantiated from the GameLogic resource, and that creates game states on demand from prefabs
 * held by GameStateDataManager. CustomAwake runs once per object, registers an input-axes reset on
 * OnPreStateChanged, and preloads the states marked DoPreload.
 */
using UnityEngine;
using System;

public class GameLogic : AbstractStateContainer {

    public static string ResourcePath = "GameLogic";

    private static GameLogic _instance;
    public static GameLogic RawInstance {
        get {
            return _instance;
        }
    }

    public static GameLogic Instance {
        get {
            if(_instance == null) {
                _instance = GameObject.FindObjectOfType<GameLogic>();
                if(_instance==null) {
                    _instance = ((GameObject)GameObject.Instantiate(Resources.Load(ResourcePath))).GetComponent<GameLogic>();
                    // Awake may already have run on the new copy; the _didAwake flag makes
                    // whichever call comes second do nothing.
                    _instance.CustomAwake();
                }
            }
            if(_instance == null) {
                Debug.LogWarning("Instance is null");
            }
            return _instance;
        }
    }

    public SafeEvent<string> OnBroadcastEvent = new SafeEvent<string>();

    public void InvokeBroadcastString(string s) {
        OnBroadcastEvent.Invoke(s);
    }

    public override void Awake() {
        CustomAwake();
    }

    bool _didAwake = false;

    void CustomAwake() {
        if(_didAwake) {
            return;
        }
        _didAwake = true;

        _instance = this;
        GameObject.DontDestroyOnLoad(gameObject);
        base.Awake();
        OnPreStateChanged.AddListener((AbstractMachineState a, AbstractMachineState b) => {
            AInput.ResetInputAxes();
        });

        // Preloading goes through GetState, so each preloaded state is created and initialized now
        // rather than on its first ChangeState.
        for(int i = 0; i < GameStateDataManager.Instance.StateData.Count; i++) {
            if(GameStateDataManager.Instance.StateData[i].DoPreload) {
                GetState(GameStateDataManager.Instance.StateData[i].StatePrefab.GetType());
            }
        }

        GameStateDataManager.Instance.BuildDictionary();
    }

    public void PresetupStates() {
    }

    public override bool ChangeState(Type stateType) {
        AbstractMachineState nextState = GetState(stateType);
        return ChangeState(nextState);
    }

    /// <summary>
    /// A missing state is instantiated from its registered prefab, parented under StatesParent and
    /// registered by its runtime type, so later lookups reuse the same object.
    /// </summary>
    public override AbstractMachineState GetState(Type stateType) {
        AbstractMachineState found = base.GetState(stateType);
        if(found == null) {
            found = GameObject.Instantiate<GameState>(GameStateDataManager.Instance.GetStateOfType(stateType));
            found.transform.SetParent(StatesParent.transform);
            States.Add(found);
            StatesPerType.Add(found.GetType(), found);
            found.Initialize(this);
        }
        return found;
    }

    /// <summary>
    /// Clears the static reference only if it points here, so destroying another copy does not drop
    /// the live instance.
    /// </summary>
    void OnDestroy() {
        if(_instance == this) {
            _instance = null;
        }
    }
}
