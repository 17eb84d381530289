/// <summary>
/// Idle boss state that waits for any change to the boss's health, such as a first hit, and then
/// moves to NextState. The health listener is subscribed only between enter and exit.
/// </summary>
public class MB_ShellTurret_InactiveState : BossState
{
    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);

        _BossStateController.BossEnemyEntity.OnHealthChanged.AddListener(OnOnHealthChangedListener);
    }

    public override void StateExit()
    {
        base.StateExit();

        _BossStateController.BossEnemyEntity.OnHealthChanged.RemoveListener(OnOnHealthChangedListener);
    }

    private void OnOnHealthChangedListener(StatSystem.DestroyableStatEntity destroyableStatEntity, float oldValue, float newValue)
    {
        _BossStateController.ChangeState(NextState);
    }
}
