/*
 * Context-menu helper that shows the inspector-configured runtime dialog, but only while the game
 * is in the playing or lobby state.
 */
using UnityEngine;

public class TestShowRuntimeDialogData : MonoBehaviour
{
    public StoryDialogDataRuntime SDDRuntime = new StoryDialogDataRuntime();

    [ContextMenu("Show")]
    public void TryShowingSDDRuntime()
    {
        AbstractMachineState curState = GameLogic.Instance.CurrentState;
        if (curState is GameStatePlaying || curState is GameStateLobby)
            GameLogic.Instance.GetState<GameStateStoryDialog>().ShowDialog(SDDRuntime);
    }
}
