/*
 * Blocks the space jump while any player is downed, and asks for a recheck through the manager's
 * callback whenever a player is downed or revived.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpaceJumpConditionNoPlayersDown : SpaceJumpConditionAbstract
{
    public string JumpMessage = "Space Jump Not Ready - Players Down";
    
    /// <summary>
    /// Set in Initialize; both listeners invoke it, so they rely on Initialize having run.
    /// </summary>
    System.Action _callbackToRecheckCondition;
    public override string GetJumpMessage()
    {
        return JumpMessage;
    }

    bool _isQuitting;
    public override void Initialize(System.Action callbackToRecheckCondition)
    {
        _callbackToRecheckCondition = callbackToRecheckCondition;
        PlayerReferenceManager.Instance.OnPlayerDowned.AddListener(OnPlayerDownedListener);
        PlayerReferenceManager.Instance.OnPlayerEntityRevived.AddListener(OnPlayerEntityRevivedListener);
    }

    /// <summary>
    /// On quit the listeners are left registered, so OnDestroy does not reach
    /// PlayerReferenceManager.Instance during shutdown.
    /// </summary>
    void OnApplicationQuit()
    {
        _isQuitting = true;
    }

    void OnDestroy()
    {
        if(!_isQuitting)
        {
            PlayerReferenceManager.Instance.OnPlayerDowned.RemoveListener(OnPlayerDownedListener);
            PlayerReferenceManager.Instance.OnPlayerEntityRevived.RemoveListener(OnPlayerEntityRevivedListener);
        }
    }

    void OnPlayerEntityRevivedListener(List<PlayerData> source, PlayerData target)
    {
        _callbackToRecheckCondition.Invoke();
    }

    void OnPlayerDownedListener(PlayerData data)
    {
        _callbackToRecheckCondition.Invoke();
    }

    public override bool CanJump()
    {
        return !PlayerReferenceManager.Instance.IsAnyPlayerDowned;
    }
}
