/*
 * Runs the audio snapshot transition when its bound substate becomes active. That happens when the
 * container switches to this substate, or when the game enters the container while this substate
 * is already its current one. Start covers the case where both are already current. The container
 * is the substate's nearest AbstractGameStateSubstates parent, found once at Start.
 */
using UnityEngine;

[RequireComponent(typeof(BaseGameSubstate))]
public class GameSubstateAudioTransitionToSnapshot : AudioTransitionToSnapshotEffect
{
    [Header("Game Substate Audio Snapshot")]
    public BaseGameSubstate MyGameSubstate;

    private AbstractGameStateSubstates _myContainerState;

    private void Reset()
    {
        MyGameSubstate = GetComponentInParent<BaseGameSubstate>();
    }

    /// <summary>
    /// This checks only the substate, not whether the container is the game's current state.
    /// </summary>
    private void OnSubstateChangedListener(BaseGameSubstate oldState, BaseGameSubstate newState)
    {
        if (newState == MyGameSubstate)
        {
            ExecuteTransition();
        }
    }

    private void OnStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
    {
        if (newState == _myContainerState && _myContainerState.CurrentState == MyGameSubstate)
        {
            ExecuteTransition();
        }
    }

    private void Start()
    {
        if (MyGameSubstate != null)
        {
            // A substate that reports no container logs an error, and no listeners are added.
            if (MyGameSubstate.MyContainer != null)
            {
                _myContainerState = MyGameSubstate.GetComponentInParent<AbstractGameStateSubstates>();
                _myContainerState.OnSubstateChanged.AddListener(OnSubstateChangedListener);
                GameLogic.Instance.OnStateChanged.AddListener(OnStateChangedListener);

                if (_myContainerState == GameLogic.Instance.CurrentState && _myContainerState.CurrentState == MyGameSubstate)
                {
                    ExecuteTransition();
                }
            }
            else
            {
                Debug.LogError("Container is null on "+gameObject.name, gameObject);
            }
        }
        else
        {
            Debug.LogError("Game state is null!", gameObject);
        }
    }
}
