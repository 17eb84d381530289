/*
 * A game state that hosts a list of child substates, tracks which one is active and relays its own
 * lifecycle calls to it. Initialize prepares each substate and indexes it by its runtime type;
 * Awake picks the first enabled substate as the starting one. ChangeState ends the outgoing
 * substate, swaps CurrentState and starts the incoming one. Setting CurrentState raises
 * OnSubstateChanged with the old and new values. Back, StateUpdate and the outer state's start and
 * end are each passed on to the active substate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public abstract class AbstractGameStateSubstates : BackableGameState
{
    [Header("Substates")]
    public GameObject StatesParent;

    [SerializeField]
	private BaseGameSubstate _currentState;
    public BaseGameSubstate CurrentState
    {
        get { return _currentState; }
        set
        {
            // Only a real change raises OnSubstateChanged; assigning the substate that is already
            // current does nothing.
            if (value != _currentState)
            {
                BaseGameSubstate oldState = _currentState;
                _currentState = value;
                this.OnSubstateChanged.Invoke(oldState, this._currentState);
            }
        }
    }

    protected BaseGameSubstate _lastState;
    public BaseGameSubstate LastState
    {
        get { return _lastState; }
    }

    public List<BaseGameSubstate> States = new List<BaseGameSubstate>();
    protected Dictionary<Type, BaseGameSubstate> StatesPerType = new Dictionary<Type, BaseGameSubstate>();

    public SafeEvent<BaseGameSubstate, BaseGameSubstate> OnSubstateChanged = new SafeEvent<BaseGameSubstate, BaseGameSubstate>();

    protected int GetCurrentStateIndex()
    {
        if (CurrentState == null)
        {
            return -1;
        }
        // Returns -1 when there is no current substate, and also when the current one is not in
        // States.
        return States.IndexOf(CurrentState);
    }

    public void AssignInitialState()
    {
		if (States.Count > 0)
		{
            bool foundState = false;
			// The first enabled substate in list order wins; it is started with null because
			// nothing ran before it.
			for (int i = 0; i < States.Count; i++)
			{
				if (States[i].IsEnabled)
				{
					CurrentState = States[i];
					CurrentState.OnStateStart(null);
					foundState = true;
					break;
				}
            }
            if (!foundState)
            {
                // States exist but none is enabled, so CurrentState stays unset.
                UnityEngine.Debug.LogWarning("No enabled state found for initial state", this.gameObject);
            }
		}
		else
		{
            UnityEngine.Debug.LogWarning("No states found.", this.gameObject);
		}
	}

    public virtual BaseGameSubstate GetState(Type stateType)
    {
        if (StatesPerType.ContainsKey(stateType))
        {
            return StatesPerType[stateType];
        }
        else
        {
            return null;
        }
    }

    public virtual bool ChangeState(Type stateType)
    {
        // A type with no registered substate resolves to null, which the overload below logs as an
        // error before returning false.
        return ChangeState(GetState(stateType));
    }

    public virtual bool ChangeState(BaseGameSubstate newState)
    {
        if (newState == null)
        {
            Debug.LogError("New state is null!");
            return false;
        }

        // Asking for the active substate only reapplies its start selection and reports false.
        if (newState == CurrentState)
        {
            newState.SelectStartSelected();
            Debug.Log("Discarding attempt to change into the same game state " + newState.name);
            return false;
        }

        // A substate that is not ready refuses the change, and the current one stays active.
        if (!newState.IsReady())
        {
            return false;
        }

        if (CurrentState == newState)
        {
            return false;
        }

        // The outgoing substate is stored first so it can be ended and then passed to the new
        // substate's OnStateStart. The order is end old, assign (which raises the event), start
        // new.
        _lastState = CurrentState;
        if (_lastState != null)
        {
            _lastState.OnStateEnd(newState);
        }
        CurrentState = newState;
        CurrentState.OnStateStart(_lastState);

        return true;
    }

    public override void Initialize(AbstractStateContainer container)
    {
        base.Initialize(container);
        for (int i = 0; i < States.Count; i++)
        {
            States[i].Initialize(this, container);
            // The dictionary key is the concrete runtime type, so two substates of the same class
            // make Add throw.
            StatesPerType.Add(States[i].GetType(), States[i]);
        }
    }

    protected virtual void Awake()
    {
        AssignInitialState();
    }

	protected override void Back()
	{
		if (_currentState != null)
		{
            _currentState.OnBack();
        }
	}

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);
        // Expects a current substate to exist, for example one set by AssignInitialState; the
        // active substate is restarted with null.
        _currentState.OnStateStart(null);
    }

    public virtual void PostStateStart()
    {
        
    }

    public override void OnStateEnd(AbstractMachineState nextState)
	{
		base.OnStateEnd(nextState);
		// When the outer state hands over to itself, the substate stays active and the UI
		// selection is kept. Otherwise the substate is ended and the EventSystem selection is
		// cleared.
		if (nextState != this) //if we are moving forwards
		{
            _currentState.OnStateEnd(null);
            EventSystem.current.SetSelectedGameObject(null);
        }
	}

	public override void StateUpdate()
	{
		base.StateUpdate();
        if (_currentState != null)
        {
            _currentState.StateUpdate();
        }
    }
}
