/*
 * Runs the audio snapshot transition whenever the game enters the state this component is bound
 * to. It also runs at Start if that state is already current, because the state-change event only
 * reports later transitions. If no state is set, an error is logged and nothing is subscribed.
 */
using UnityEngine;

[RequireComponent(typeof(GameState))]
public class GameStateAudioTransitionToSnapshot : AudioTransitionToSnapshotEffect
{
    [Header("Game State Audio Snapshot")]
    public GameState MyGameState;

    private void Reset()
    {
        MyGameState = GetComponentInParent<GameState>();
    }

    private void OnStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
    {
        if (newState == MyGameState)
        {
            ExecuteTransition();
        }
    }

    private void Start()
    {
        if (MyGameState != null)
        {
            GameLogic.Instance.OnStateChanged.AddListener(OnStateChangedListener);

            if (MyGameState == GameLogic.Instance.CurrentState)
            {
                ExecuteTransition();
            }
        }
        else
        {
            Debug.LogError("Game state is null!", gameObject);
        }
    }
}
