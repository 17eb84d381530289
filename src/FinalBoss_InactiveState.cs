/*
 * Holds the final boss invulnerable for StateDuration seconds, then moves to NextState. On exit it
 * checks which pilots the players fly, which sets IsLeaPilotInScene and raises the Lea or non-Lea
 * events, and then makes the boss vulnerable again.
 */
using UnityEngine;

public class FinalBoss_InactiveState : BossState
{
    [Header("Read-only")]
    [SerializeField] private float _stopwatch;
    
    private FinalBoss_BossStateController _finalBoss_BossStateController;
    
    public float StateDuration = 5f;

    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);

        // Stored for StateExit, which needs the final-boss controller's CheckPlayersData.
        _finalBoss_BossStateController = bossStateController as FinalBoss_BossStateController;
        _stopwatch = 0f;
        _BossStateController.BossEnemyEntity.IsInvulnerableOverride = true;
    }

    public override void StateUpdate()
    {
        base.StateUpdate();
        
        _stopwatch += Time.deltaTime;
        // The stopwatch is reset on entry, so each visit lasts the full duration.
        if (_stopwatch >= StateDuration)
        {
            _BossStateController.ChangeState(NextState);
        }
    }

    public override void StateExit()
    {
        base.StateExit();
        
        _finalBoss_BossStateController.CheckPlayersData();
        _BossStateController.BossEnemyEntity.IsInvulnerableOverride = false;
    }
}
