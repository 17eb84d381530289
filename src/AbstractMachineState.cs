/*
 * Base behaviour for one state run by an AbstractStateContainer. The container calls Initialize,
 * IsReady, StateUpdate and the start and end hooks. When RequireOutroCallback is set, ending the
 * state delays the container's switch by one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractMachineState : MonoBehaviour
{
    [HideInInspector]
    public AbstractStateContainer MyContainer;
    public bool RequireOutroCallback;

    [Header("Abstract Machine State Properties")]
    public bool IsEnabled = true;

    public virtual void Initialize(AbstractStateContainer container)
    {        
        MyContainer = container;
    }
    public virtual void StateUpdate()
    {

    }
    public virtual bool IsReady()
    {
        return IsEnabled;
    }
    public virtual void OnStateStart(AbstractMachineState lastState)
    {

    }
    /// <summary>
    /// Overrides that skip base with RequireOutroCallback set must call MyContainer.ReportStateEnd
    /// themselves, or the container keeps refusing every later ChangeState.
    /// </summary>
    public virtual void OnStateEnd(AbstractMachineState nextState)
    {
        if (RequireOutroCallback)
        {
            StartCoroutine(WaitAFrameAnd(MyContainer.ReportStateEnd));
        }
    }

    private IEnumerator WaitAFrameAnd(System.Action doWhat)
    {
        // Yielding null resumes on the next frame, so the callback runs one frame after
        // OnStateEnd.
        yield return null;
        doWhat();
    }
}
