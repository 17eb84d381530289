/*
 * Keeps one MasterInvoker reachable through a static field, finding it in the scene or
 * instantiating the prefab at ResourcePath when none exists.
 */
using UnityEngine;

public class MasterInvoker : MonoBehaviour
{
    public static string ResourcePath           = "MasterInvoker";

    private static MasterInvoker _instance;
    public static MasterInvoker Instance
    {
        get
        {
            CreateInstance( true );

            return _instance;
        }
    }

    public SerialCompositeCallbackInvoker MainInvoker;

    public void Awake()
    {
        // Claims the slot only if it is empty, so an instance already set by CreateInstance or an
        // earlier Awake is kept.
        if( _instance == null )
        {
            _instance = this;
        }
    }

    public static void CreateInstance( bool createActive )
    {
        if( _instance == null )
        {
            _instance = FindObjectOfType<MasterInvoker>();

            if( _instance == null )
            {
                GameObject resource = ( GameObject )Resources.Load( ResourcePath );

                if( createActive == true )
                {
                    _instance = Instantiate( resource ).GetComponentInChildren<MasterInvoker>( true );
                }
                else
                {
                    // Deactivating the prefab first makes the clone start inactive, so its Awake
                    // and OnEnable wait until it is enabled; the prefab is reactivated afterwards
                    // and the component is found with includeInactive.
                    resource.SetActive( false );
                    _instance = Instantiate( resource ).GetComponentInChildren<MasterInvoker>( true );
                    resource.SetActive( true );
                }
            }
        }
    }

    private void OnDestroy()
    {
        if( _instance == this )
        {
            _instance = null;
        }
    }
}
