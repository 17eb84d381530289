/*
 * Provides a movement-limit rectangle equal to the camera frustum grown by CameraPadding on every
 * side, reached through a lazily cached scene instance.
 */
using UnityEngine;

public class PlayerMovementRestrictionManager : MonoBehaviour, IDrawGizmoControl
{
    static PlayerMovementRestrictionManager _instance;

    public static PlayerMovementRestrictionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Searched once and cached. OnDestroy clears the cache so the next access searches
                // again, and the result is null when none exists.
                _instance = FindObjectOfType<PlayerMovementRestrictionManager>();
            }

            return _instance;
        }
    }

    public Vector2 CameraPadding;

    [HideInInspector]
    public Rect RestrictionRect
    {
        get
        {
            Rect tempRect = CameraManager.Instance.Frustrum;
            // Both corners move outward; a frustum from (0,0) to (10,6) with padding (1,2) becomes
            // (-1,-2) to (11,8).
            tempRect.max += CameraPadding;
            tempRect.min -= CameraPadding;
            return tempRect;
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public bool CanDrawGizmos()
    {
        return false;
    }

    void OnDrawGizmosSelected()
    {
        if (CanDrawGizmos())
        {
            GizmoUtilities.DrawRect(RestrictionRect.min, RestrictionRect.max, Color.green);
        }
    }
}
