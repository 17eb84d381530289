/*
 * Runs every invoker in its list and ends once each has called back.
 */
using UnityEngine;
using System.Collections.Generic;

public class SerialCompositeCallbackInvoker : AbstractCallbackInvoker
{
    protected int       _callbackWaitCount;

    [Header("SerialCompositeCallbackInvoker")]
    public List<AbstractCallbackInvoker>    AbstractCallbackInvokerList = new List<AbstractCallbackInvoker>();

    protected override void ExecuteAction()
    {
        if( AbstractCallbackInvokerList == null ||
            AbstractCallbackInvokerList.Count == 0 )
        {
            End();
        }
        else
        {
            _callbackWaitCount = AbstractCallbackInvokerList.Count;
            for( int i = 0; i < AbstractCallbackInvokerList.Count; ++i )
            {
                // All children start in this one loop without waiting for earlier callbacks; the
                // counter is set first, so children that end synchronously are counted correctly.
                AbstractCallbackInvokerList[i].Execute( CounterCallback );
            }
        }
    }

    private void CounterCallback( AbstractCallbackInvoker invoker )
    {
        // A child refused by Execute only calls back when its InvokeCallbackOnFail is true;
        // otherwise the count never reaches 0 and this invoker stays Executing.
        --_callbackWaitCount;

        if( _callbackWaitCount == 0 )
        {
            End();
        }
        else if( _callbackWaitCount < 0 )
        {
            Debug.LogError( "CallbackWaitCount is negative: " + _callbackWaitCount + " on " + gameObject.name , gameObject );
        }
    }
}
