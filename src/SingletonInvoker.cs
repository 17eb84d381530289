/*
 * Calls SInitialize on each listed component in list order, then ends synchronously; all
 * initializers return before this invoker's callback fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class SingletonInvoker : AbstractCallbackInvoker
{
    //======================================================================================

    public List<SingletonBehaviour> SingletonComponents     = new List<SingletonBehaviour>();

    //======================================================================================

    protected override void ExecuteAction()
    {
        // An empty list ends immediately with no calls.
        for( int i = 0; i < SingletonComponents.Count; ++i )
        {
            SingletonComponents[i].SInitialize();
        }

        End();
    }

    //======================================================================================
}
