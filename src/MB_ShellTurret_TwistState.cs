/*
 * Timed shell turret state that runs the boss's behaviour tree for StateDuration seconds, then
 * moves to NextState and disables the tree on exit.
 */
using UnityEngine;

public class MB_ShellTurret_TwistState : BossState
{
    public float StateDuration = 5f;

    [Header("Read-only")]
    [SerializeField] private float _stateStopwatch;

    private EntityBehaviorTree _entityBehaviourTree;

    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);

        // The tree is looked up again on every entry, among the boss entity's children.
        _entityBehaviourTree = _BossStateController.BossEnemyEntity.GetComponentInChildren<EntityBehaviorTree>();
        _entityBehaviourTree.EnableBehavior();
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

        _entityBehaviourTree.DisableBehavior();
    }
}
