/*
 * Substate that freezes play while travelling. On start it disables input, sets the custom cursor
 * mode to None and stops time. On end it restores the gameplay cursor, normal time and input.
 */
using UnityEngine;


public class TravellingLobbySubstate : BaseGameSubstate
{
    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);
        InputManager.IsEnabled = false;

        if (CustomCursorEffectsManager.Instance)
        {
            CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.None);
        }

        // A time scale of 0 also stalls scaled-time waits and physics until the substate ends.
        Time.timeScale = 0f;
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);
        if (CustomCursorEffectsManager.Instance)
        {
            CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.Gameplay);
        }

        // Always restores 1, not whatever time scale was active before the start.
        Time.timeScale = 1f;
        InputManager.IsEnabled = true;
    }

    public override void OnBack()
    {
    }
}
