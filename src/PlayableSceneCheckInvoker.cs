/*
 * Makes a scene playable by instantiating the CameraManager and EventSystem prefabs when those are
 * absent, then ends at once, calling its callback synchronously.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayableSceneCheckInvoker : AbstractCallbackInvoker
{
    public GameObject               CameraManagerPrefab;
    public GameObject               EventSystemPrefab;

    protected override void ExecuteAction()
    {
        if( CameraManager.Instance == null )
        {
            Instantiate( CameraManagerPrefab );
        }

        if( EventSystem.current == null )
        {
            Instantiate( EventSystemPrefab );
        }

        End();
    }
}
