/*
 * Keeps the final boss vulnerable for StateDuration seconds while arming shield parts one at a
 * time. Every ShieldPartActivationInterval seconds, a random part from this state's own copy of
 * the controller's list is activated and removed from the copy, so no part is picked twice. When
 * the time runs out, the state moves to NextState. On exit the boss becomes invulnerable again and
 * each part in the controller's list is deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinalBoss_DevelopmentState : BossState
{
    [Header("Read-only")]
    [SerializeField] private float _stateStopwatch;
    [SerializeField] private float _shieldPartActivationStopwatch;
    
    private FinalBoss_BossStateController _finalBoss_BossStateController;
    
    public float StateDuration = 5f;
    public float LeaRotationSpeed = 50f;
    public float ShieldPartActivationInterval = 1f;
    [SerializeField]
    private List<ShieldPartController> _shieldPartControllers = new List<ShieldPartController>();
    
    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);

        _finalBoss_BossStateController = bossStateController as FinalBoss_BossStateController;

        _finalBoss_BossStateController.BossEnemyEntity.IsInvulnerableOverride = false;
        
        // Activated parts are removed only from this local list, so the controller's list stays
        // whole for StateExit.
        _shieldPartControllers.AddRange(_finalBoss_BossStateController.ShieldPartControllers);
    }

    public override void StateUpdate()
    {
        base.StateUpdate();
        
        _stateStopwatch += Time.deltaTime;
        
        _shieldPartActivationStopwatch += Time.deltaTime;
        // With the defaults (interval 1, duration 5), up to five activations happen, one per
        // second. The stopwatch resets to zero, so any time past the interval is dropped.
        if (_shieldPartActivationStopwatch >= ShieldPartActivationInterval)
        {
            _shieldPartActivationStopwatch = 0f;
            if (_shieldPartControllers.Count > 0)
            {
                int randomIndex = Random.Range(0, _shieldPartControllers.Count);
                _shieldPartControllers[randomIndex].Activate();
                _shieldPartControllers.RemoveAt(randomIndex);
            }
        }
        
        if (_stateStopwatch >= StateDuration)
        {
            // Reset before the change, so a later re-entry starts its timer from zero.
            _stateStopwatch = 0f;
            _BossStateController.ChangeState(NextState);
        }
    }

    public override void StateExit()
    {
        base.StateExit();

        _finalBoss_BossStateController.BossEnemyEntity.IsInvulnerableOverride = true;
        
        foreach (var shieldPartController in _finalBoss_BossStateController.ShieldPartControllers)
        {
            shieldPartController.Deactivate();
        }
    }
}
