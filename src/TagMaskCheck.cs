/*
 * Serializable filter for 2D physics callbacks. It passes a collider or collision only if it meets
 * the layer mask and the tag, each checked only when its Use flag is set; with both flags off
 * everything passes.
 */
using UnityEngine;

[System.Serializable]
public class TagMaskCheck
{
    [Space(15)]
    public bool UseTag;
    public string TargetTag;
    [Space(15)]
    public bool UseLayerMask;
    public LayerMask TargetLayerMask;

    /// <summary>
    /// Check if in same layermask (with flags) and tag 
    /// </summary>
    public bool CheckCollider(Collider2D collider)
    {
        // The layer is tested before the tag, and either failing returns false at once.
        if (UseLayerMask && !TargetLayerMask.Contains(collider.gameObject.layer) )
        {
            return false;
        }
        if (UseTag && !collider.CompareTag(TargetTag))
        {
            return false;
        }
        return true;
    }

    public bool CheckCollision(Collision2D collision)
    {
        if (UseLayerMask && !TargetLayerMask.Contains(collision.gameObject.layer))
        {
            return false;
        }
        if (UseTag && !collision.gameObject.CompareTag(TargetTag))
        {
            return false;
        }
        return true;
    }
}
