/*
 * Opening shell turret state. It enables the boss's behaviour tree and adds the boss to the
 * camera's targets. After StateDuration it passes to NextState, and on exit it disables the tree.
 */
using UnityEngine;

public class MB_ShellTurret_IntroState : BossState
{
    public float StateDuration = 5f;

    [Header("Read-only")]
    [SerializeField] private float _stateStopwatch;

    private EntityBehaviorTree _entityBehaviourTree;
    private GameObject _bossEnemyEntity;

    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);

        _entityBehaviourTree = _BossStateController.BossEnemyEntity.GetComponentInChildren<EntityBehaviorTree>();
        _entityBehaviourTree.EnableBehavior();

        _bossEnemyEntity = bossStateController.BossEnemyEntity.gameObject;
        CameraManager.Instance.AddTarget(_bossEnemyEntity.transform, 1f);

        // This death listener stays subscribed after exit, so the camera drops the boss whenever
        // it dies, even during a later state.
        bossStateController.BossEnemyEntity.OnDied.AddListener(BossEnemyEntityOnDiedListener);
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

    private void BossEnemyEntityOnDiedListener(StatSystem.DestroyableStatEntity destroyableStatEntity)
    {
        CameraManager.Instance.RemoveTarget(_bossEnemyEntity.transform);
    }
}
