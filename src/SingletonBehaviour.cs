/*
 * Base for components with an SInitialize step, which SingletonInvoker calls in list order.
 */
using UnityEngine;

public abstract class SingletonBehaviour : MonoBehaviour
{
    //======================================================================================

    public abstract void SInitialize();

    //======================================================================================
}
