/*
 * Lobby substate whose Back moves the lobby into its paused state, through the container kept by
 * Initialize.
 */
using UnityEngine;

public class NormalLobbySubstate : BaseGameSubstate
{

    private GameStateLobby _containerState;

    public override void Initialize(AbstractGameStateSubstates container, AbstractStateContainer globalContainer)
    {
        base.Initialize(container, globalContainer);
        // The cast gives null when the container is not a GameStateLobby, and OnBack would then
        // throw.
        this._containerState = container as GameStateLobby;
    }

    public override void OnBack()
    {
        this._containerState.GoToPausedState();
    }
}
