/*
 * Waits for any health change on the boss, then moves to NextState. The listener is added on enter
 * and removed on exit, so it reacts only while this state is current.
 */
using StatSystem;

public class InactiveState : BossState
{
    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);
        
        _BossStateController.BossEnemyEntity.OnHealthChanged.AddListener(OnHealthChangedListener);
    }

    public override void StateExit()
    {
        base.StateExit();
        
        _BossStateController.BossEnemyEntity.OnHealthChanged.RemoveListener(OnHealthChangedListener);
    }

    private void OnHealthChangedListener(DestroyableStatEntity destroyableStatEntity, float oldValue, float newValue)
    {
        _BossStateController.ChangeState(NextState);
    }
}
