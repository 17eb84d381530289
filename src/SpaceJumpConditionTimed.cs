using UnityEngine;

public class SpaceJumpConditionTimed : SpaceJumpConditionAbstract
{
    public string JumpMessagePrefix = "Space Jump Not Ready - Wait for ";
    public string JumpMessageSuffix = " sec";
    [Header("Do not edit")]
    public float TimeToWaitCurrent;
    public float TimeToWaitTotal = 5;
    public bool TimeoutOnFirstSector = true;

    System.Action _callbackToRecheckCondition;

    public override void Initialize(System.Action callbackToRecheckCondition)
    {
        _callbackToRecheckCondition = callbackToRecheckCondition;
        if (TimeoutOnFirstSector)
        {
            ResetTime();
        }
        else
        {
            TimeToWaitCurrent = TimeToWaitTotal;
        }
    }

    void ResetTime()
    {
        TimeToWaitCurrent = 0;
        _callbackToRecheckCondition.Invoke();
    }
    
    public override void NotifyCellChanged(GalaxyHexCell oldCell, GalaxyHexCell newCell)
    {
        if (newCell.MySector != null)
        {
            ResetTime();
        }
    }

    public override string GetJumpMessage()
    {
        var secs = TimeToWaitTotal - TimeToWaitCurrent;
        secs = Mathf.CeilToInt(secs * 10f) / 10f;
        return JumpMessagePrefix + secs.ToString("0.0") + JumpMessageSuffix;
    }

    public override bool CanJump()
    {
        return TimeToWaitCurrent >= TimeToWaitTotal;
    }

    void Update()
    {
        if (TimeToWaitCurrent < TimeToWaitTotal && Time.timeScale > 0)
        {
            TimeToWaitCurrent += Time.deltaTime;
            if (TimeToWaitCurrent >= TimeToWaitTotal)
            {
                _callbackToRecheckCondition.Invoke();
            }
        }
    }
}
