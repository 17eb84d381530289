/*
 * Keeps a 2D trigger box sized to the camera's view and reports objects entering and leaving it
 * through events. Until StopAndClearPoll is called, each entering transform is also recorded in
 * EnteredBeforePoll, so code that subscribes late can still see earlier entries. In the lobby
 * scene the object deactivates itself instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraObjectTriggerManager : MonoBehaviour
{
    [HideInInspector]
    public CameraManager Manager;

    [Header("Edit Time")] 
    public BoxCollider2D BoxCollider2D;
    public float WorldSpacePadding = 1;
    public bool RescaleWorldSpacePaddingToFrustum;

    public SafeEvent<Transform> OnObjectEnteredTrigger = new SafeEvent<Transform>();
    public SafeEvent<Transform> OnObjectExitedTrigger = new SafeEvent<Transform>();

    public bool ShouldPoll = true;
    public List<Transform> EnteredBeforePoll = new List<Transform>();

    public void StopAndClearPoll()
    {
        ShouldPoll = false;
        EnteredBeforePoll.Clear();
    }

    private void Reset()
    {
        // Reset runs when the component is added or reset in the editor, and fills the collider
        // reference from the same object.
        if (BoxCollider2D == null)
        {
            BoxCollider2D = GetComponent<BoxCollider2D>();
        }
    }

    void Start()
    {
        if (SceneDataManager.Instance.IsLobbyScene())
        {
            gameObject.SetActive(false);
            return;
        }
        Manager = CameraManager.Instance;
        if (RescaleWorldSpacePaddingToFrustum)
        {
            UpdateColliderByFrustum();
        }
    }

    void UpdateColliderByFrustum()
    {
        // The box is the frustum size shrunk by the padding on each side, so 32 by 18 with padding
        // 1 gives 30 by 16. It is only resized once, in Start.
        var frustRect = Manager.Frustrum;

        var width = frustRect.width - (WorldSpacePadding*2);
        var height = frustRect.height - (WorldSpacePadding*2);

        BoxCollider2D.size = new Vector2(width, height);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // The transform is recorded before the event fires. Exits never remove it from the list.
        if (ShouldPoll) EnteredBeforePoll.Add(collider.transform);
        OnObjectEnteredTrigger.Invoke(collider.transform);
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        OnObjectExitedTrigger.Invoke(collider.transform);
    }
}
