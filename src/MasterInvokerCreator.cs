/*
 * Makes sure an active MasterInvoker exists whenever this component is enabled.
 */
using UnityEngine;

public class MasterInvokerCreator : MonoBehaviour
{
    private void OnEnable()
    {
        MasterInvoker.CreateInstance( true );
    }
}
