/*
 * Allows the space jump only while AggroManager's engaged threat level is zero or below, and asks
 * for a recheck on every threat-level change.
 */
using UnityEngine;

public class SpaceJumpConditionOutOfCombat : SpaceJumpConditionAbstract
{
    public string JumpMessage = "In Combat";

    System.Action _callbackToRecheckCondition;
    public override string GetJumpMessage()
    {
        return JumpMessage;
    }

    public override void Initialize(System.Action callbackToRecheckCondition)
    {
        base.Initialize(callbackToRecheckCondition);
        _callbackToRecheckCondition = callbackToRecheckCondition;
        AggroManager.OnEngagedThreatLevelChanged.AddListener(OnEngagedThreatLevelChangedListener);
    }

    void OnDestroy()
    {
        // The listener is registered on a static event, so it is removed here to stop calls after
        // this component is destroyed.
        AggroManager.OnEngagedThreatLevelChanged.RemoveListener(OnEngagedThreatLevelChangedListener);
    }

    public override bool CanJump()
    {
        return AggroManager.EngagedThreatLevel <= 0;
    }

    void OnEngagedThreatLevelChangedListener(float oldValue, float newValue)
    {
        _callbackToRecheckCondition.Invoke();
    }
}
