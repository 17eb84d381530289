/*
 * Runs a set of AbstractMachineState components as a state machine. On Awake it gathers and
 * initializes them, then ticks the current state from Update or FixedUpdate. ChangeState checks
 * the target, raises OnPreStateChanged and ends the old state. It then starts the new state at
 * once or, when the old state sets RequireOutroCallback, holds it in _waitingState until
 * ReportStateEnd runs. While a state is held, every other ChangeState call is refused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractStateContainer : MonoBehaviour
{
    [Header("States")]
    public GameObject StatesParent;
    /// <summary>
    /// Null until AssignInitialState or a first ChangeState, and Update and FixedUpdate skip
    /// ticking while it is null.
    /// </summary>
    public AbstractMachineState CurrentState;
    protected AbstractMachineState _lastState;

    [Header("Setup")]
    public bool AutoFindStatesInChildren;
    public bool AutoAssignInitialState;
    /// <summary>
    /// Only one loop ticks the state: Update when false, FixedUpdate when true.
    /// </summary>
    public bool UseFixedUpdate;

    [Header("Log")]
    public bool LogStateChange;

    public AbstractMachineState LastState { get { return _lastState; } }

    /// <summary>
    /// States assigned here by hand are not passed to Initialize by this class, so their
    /// MyContainer is set only if something else does it.
    /// </summary>
    public List<AbstractMachineState> States = new List<AbstractMachineState>();
    public SafeEvent<AbstractMachineState, AbstractMachineState> OnPreStateChanged = new SafeEvent<AbstractMachineState, AbstractMachineState>();
    public SafeEvent<AbstractMachineState, AbstractMachineState> OnStateChanged = new SafeEvent<AbstractMachineState, AbstractMachineState>();

    /// <summary>
    /// GetState reads only this map and returns null for a type with no entry, so ChangeState by
    /// type then fails with the null-state error; it is protected so subclasses can fill it.
    /// </summary>
    protected Dictionary<Type, AbstractMachineState> StatesPerType = new Dictionary<Type, AbstractMachineState>();

    /// <summary>
    /// Non-null only between a deferred ChangeState and the matching ReportStateEnd.
    /// </summary>
    protected AbstractMachineState _waitingState;

    public virtual void Awake()
    {
        if (StatesParent == null)
        {
            StatesParent = gameObject;
        }
        // The search includes StatesParent itself, skips inactive children and replaces any list
        // set in the inspector.
        if (AutoFindStatesInChildren)
        {
            // Collects states under StatesParent. Each one is initialized
            // with this container.
            States = new List<AbstractMachineState>(StatesParent.GetComponentsInChildren<AbstractMachineState>());
            for (int i = 0; i < States.Count; i++)
            {
                States[i].Initialize(this);
            }
        }
        if(LogStateChange)
        {
            OnStateChanged.AddListener(OnStateChangedListener);
        }

        // Runs after initialization, so the first state already has its container when
        // OnStateStart is called.
        if(AutoAssignInitialState)
        {
            AssignInitialState();
        }
    }

    private void OnStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
    {
        // On the first logged switch there is no previous state, so oldState can be null.
        string oldStateName = oldState != null ? oldState.name : "NULL";
        string newStateName = newState.name;
        Debug.Log("StateContainer " + gameObject.name + " " + oldStateName + " -> " + newStateName, gameObject);
    }

    /// <summary>
    /// Picks the first state in list order whose IsEnabled is true, ignoring IsReady overrides. It
    /// starts that state with a null previous state, raises neither event and does not end a state
    /// that is already current.
    /// </summary>
    public void AssignInitialState()
    {
        if (States.Count > 0)
        {
            bool foundValidState = false;
            for (int i = 0; i < States.Count; i++)
            {
                if (States[i].IsEnabled)
                {
                    CurrentState = States[i];
                    CurrentState.OnStateStart(null);
                    foundValidState = true;
                    break;
                }
            }
            if (!foundValidState)
            {
                Debug.LogWarning("No enabled state found for initial state", gameObject);
            }
        }
        else
        {
            Debug.LogWarning("No states found.", gameObject);
        }
    }

    public virtual void Update()
    {
        if (!UseFixedUpdate)
        {
            if (CurrentState != null)
            {
                CurrentState.StateUpdate();
            }
        }
    }

    public virtual void FixedUpdate()
    {
        if (UseFixedUpdate)
        {
            if (CurrentState != null)
            {
                CurrentState.StateUpdate();
            }
        }
    }

    public T GetState<T>() where T : AbstractMachineState
    {
        return (T)GetState(typeof(T));
    }

    /// <summary>
    /// Exact type lookup: a state registered under a base type is not found by asking for a derived
    /// type, or the reverse.
    /// </summary>
    public virtual AbstractMachineState GetState(Type stateType)
    {
        if (StatesPerType.ContainsKey(stateType))
        {
            return StatesPerType[stateType];
        }
        return null;
    }

    /// <summary>
    /// Changes state. To enhance the speed considering using GetState(type) and change state with function ChangeState(T newState)
    /// </summary>
    public bool ChangeState<T>() where T : AbstractMachineState
    {
        return ChangeState(typeof(T));
    }

    public virtual bool ChangeState(Type stateType)
    {
        return ChangeState(GetState(stateType));
    }

    /// <summary>
    /// Checks run in order: pending switch, null target, same state, IsReady. Any failure returns
    /// false with nothing changed. True means the switch was accepted, not that it finished. When
    /// the old state has RequireOutroCallback, CurrentState stays the old state and keeps being
    /// ticked until ReportStateEnd.
    /// </summary>
    public virtual bool ChangeState(AbstractMachineState newState)
    {
        
        if (_waitingState != null)
        {
            Debug.LogError("Trying to go to " + newState + " while waiting on " + CurrentState + " to end!");
            return false;
        }
        if (newState == null)
        {
            Debug.LogError("New state is null!");
            return false;
        }
        if (newState == CurrentState)
        {
            Debug.LogError("Discarding attempt to change into the same game state " + newState.name);
            return false;
        }
        if (newState.IsReady() == false)
        {
            return false;
        }
        // Listeners see the old CurrentState before OnStateEnd or any assignment runs.
        OnPreStateChanged.Invoke(CurrentState, newState);
        // Stored so that a deferred ReportStateEnd can pass the previous state to OnStateStart and
        // OnStateChanged.
        _lastState = CurrentState;
        if (_lastState != null)
        {
            _lastState.OnStateEnd(newState);
        }
        if (_lastState == null || _lastState.RequireOutroCallback == false)
        {
            CurrentState = newState;
            CurrentState.OnStateStart(_lastState);
            OnStateChanged.Invoke(_lastState, CurrentState);
        }
        else
        {
            _waitingState = newState;
        }
        return true;
    }

    /// <summary>
    /// Completes a deferred switch started by ChangeState; the held state is started without
    /// checking IsReady again.
    /// </summary>
    public void ReportStateEnd()
    {
        CurrentState = _waitingState;
        _waitingState = null;
        CurrentState.OnStateStart(_lastState);
        OnStateChanged.Invoke(_lastState, CurrentState);
    }

    /// <summary>
    /// Removes the map entry for the state's runtime type and the instance from States.
    /// CurrentState and _waitingState are left as they are.
    /// </summary>
    public void RemoveStateReferences(AbstractMachineState state)
    {
        Type stateType = state.GetType();
        StatesPerType.Remove(stateType);
        States.Remove(state);
    }

}
