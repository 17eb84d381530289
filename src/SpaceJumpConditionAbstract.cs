/*
 * Base for one space-jump condition: CanJump and GetJumpMessage report it, Initialize hands over
 * the recheck callback, and NotifyCellChanged does nothing by default.
 */
using UnityEngine;

public abstract class SpaceJumpConditionAbstract : MonoBehaviour
{
    public virtual void Initialize(System.Action callbackToRecheckCondition)
    { }
    public abstract bool CanJump();

    public virtual void NotifyCellChanged(GalaxyHexCell oldCell, GalaxyHexCell newCell)
    {
        
    }

    public abstract string GetJumpMessage();
}
