/*
 * Base for boss states. The controller calls StateEnter, StateUpdate and StateExit, and each one
 * raises its matching inspector event. StateEnter stores the controller, which GoToNextState later
 * uses to switch to NextState.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class BossState : MonoBehaviour
{
    public BossState NextState;
    [SerializeField] private UnityEvent OnStateEnter;
    [SerializeField] private UnityEvent OnStateUpdate;
    [SerializeField] private UnityEvent OnStateExit;
    protected BossStateController _BossStateController;

    public virtual void StateEnter(BossStateController bossStateController)
    {
        _BossStateController = bossStateController;
        
        OnStateEnter.Invoke();
    }

    public virtual void StateUpdate()
    {
        OnStateUpdate.Invoke();
    }

    public virtual void StateExit()
    {
        OnStateExit.Invoke();
    }

    /// <summary>
    /// Works only after StateEnter, because the controller reference is set there.
    /// </summary>
    public virtual void GoToNextState()
    {
        _BossStateController.ChangeState(NextState);
    }
}
