/*
 * Runs a one-shot step that may finish later: Execute moves State from Start to Executing, stores
 * the caller's callback and calls the subclass's ExecuteAction, which must later call End. End
 * sets State to End and fires that callback. State never returns to Start in this class, so a
 * second Execute is refused with an error. OnEnable can start the step automatically, and
 * OnDisable reports a component switched off mid-step or before its automatic start.
 */
using UnityEngine;

public abstract class AbstractCallbackInvoker : MonoBehaviour
{
    public enum ExecutionStateType
    {
        Start,
        Executing,
        End
    }

    /// <summary>
    /// When true, a refused Execute still calls the caller's callback, so a parent counting
    /// callbacks is not left waiting.
    /// </summary>
    public bool                         InvokeCallbackOnFail    = false;

    [Header("Read-Only")]
    public ExecutionStateType           State;
    protected System.Action<AbstractCallbackInvoker>        _callback;

    private bool                        _isApplicationQuitting;
    private bool                        _isDestroying;

    [Header("AbstractCallbackInvoker")]
    public bool                         ExecuteActionOnEnable = true;

    public virtual void OnEnable()
    {
        if( ExecuteActionOnEnable == true )
        {
            this.Execute();
        }
    }

    private void OnApplicationQuit()
    {
        _isApplicationQuitting = true;
    }

    public virtual void OnDisable()
    {
        if( _isApplicationQuitting == false &&
            _isDestroying == false )
        {
            if( State == ExecutionStateType.Executing )
            {
                Debug.LogError( "Disabled while executing in " + gameObject.name , gameObject );
            }
            else if( State == ExecutionStateType.Start &&
                     ExecuteActionOnEnable == true )
            {
                Debug.LogError( "Disabled callback in start in " + gameObject.name , gameObject );
            }
        }
    }

    private void OnDestroy()
    {
        _isDestroying = true;
    }

    protected abstract void ExecuteAction();

    public virtual void Execute( System.Action<AbstractCallbackInvoker> callback = null )
    {
        if( State != ExecutionStateType.Start )
        {
            Debug.LogError( gameObject.name + " is in " + State.ToString() + " state, returning" , gameObject );

            if( callback != null &&
                InvokeCallbackOnFail )
            {
                callback( this );
            }

            return;
        }

        // Stored before ExecuteAction runs, so a subclass that calls End synchronously still
        // reaches the callback.
        _callback = callback;
        State = ExecutionStateType.Executing;

        ExecuteAction();
    }

    protected virtual void End()
    {
        State = ExecutionStateType.End;

        if( _callback != null )
        {
            _callback( this );
        }
    }
}
