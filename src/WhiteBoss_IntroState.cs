/*
 * White boss opening state. It holds the boss's weapon trigger from enter until exit and moves to
 * NextState after StateDuration seconds, 15 by default.
 */
using UnityEngine;

public class WhiteBoss_IntroState : BossState
{
    public float StateDuration = 15f;

    [Header("Read-only")]
    [SerializeField] private float _stateStopwatch;


    private EntityWeaponSystemManager _bossEntityWeaponSystemManager;

    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);

        // The weapon system is looked up on each entry, among the boss entity's children.
        _bossEntityWeaponSystemManager = _BossStateController.BossEnemyEntity.GetComponentInChildren<EntityWeaponSystemManager>();
        _bossEntityWeaponSystemManager.PressTrigger();
    }

    public override void StateUpdate()
    {
        base.StateUpdate();

        _stateStopwatch += Time.deltaTime;

        if (_stateStopwatch >= StateDuration)
        {
            _stateStopwatch = 0f;
            _BossStateController.ChangeState(NextState);
        }
    }

    public override void StateExit()
    {
        base.StateExit();

        _bossEntityWeaponSystemManager.ReleaseTrigger();
    }
}
