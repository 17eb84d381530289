/*
 * Sets up the pathfinding grid manager in gameplay scenes when none exists yet, then ends the
 * callback.
 */
using UnityEngine;

public class GridManagerInvoker : AbstractCallbackInvoker
{
    protected override void ExecuteAction()
    {
        if (SceneDataManager.Instance.IsGameplayScene() && PathfindingGridManager.RawInstance == null)
        {
            PathfindingGridManager.Setup();
        }
        End();
    }
}
