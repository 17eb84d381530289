/*
 * In-game substate where the minimap button opens the hub state and back pauses through the
 * containing GameStatePlaying.
 */
using UnityEngine;
using UnityEngine.UI;

public class NormalPlayingSubstate : BaseGameSubstate
{
    GameStatePlaying _containerState;

    public override void Initialize(AbstractGameStateSubstates container, AbstractStateContainer globalContainer)
    {
        base.Initialize(container, globalContainer);
        // Set once at initialization and used by OnBack.
        _containerState = container as GameStatePlaying;
    }

    public override void OnBack()
    {
        _containerState.GoToPausedState();
    }

    public override void StateUpdate()
    {
        if (InputManager.GetButtonDown(ContextAction.Minimap))
        {
            GameLogic.Instance.ChangeState<GameStateHub>();
        }
    }
}
