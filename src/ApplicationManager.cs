/*
 * Singleton, found or created on first access, that persists across scene loads and relays
 * application focus and quit notifications through SafeEvent fields.
 */
using UnityEngine;

public class ApplicationManager : MonoBehaviour
{
    private static ApplicationManager _instance;
    public static ApplicationManager Instance
    {
        get
        {
            if( _instance == null )
            {
                _instance = FindObjectOfType<ApplicationManager>();

                if( _instance == null )
                {
                    // With no instance in the scene, a new GameObject is made, so the getter does
                    // not return null.
                    _instance = new GameObject( "ApplicationManager_Forced" ).AddComponent<ApplicationManager>();
                }
            }

            return _instance;
        }
    }

    private bool _isApplicationQuitting;
    public bool IsApplicationQuitting
    {
        get
        {
            return _isApplicationQuitting;
        }
    }

    public SafeEvent<bool> OnApplicationFocusChange = new SafeEvent<bool>();
    public SafeEvent OnApplicationQuitEvent = new SafeEvent();

    private void Start()
    {
        DontDestroyOnLoad( gameObject );
    }

    private void OnApplicationFocus( bool focus )
    {
        OnApplicationFocusChange.Invoke( focus );
    }

    private void OnApplicationQuit()
    {
        // The flag is set before the event fires, so quit listeners already see
        // IsApplicationQuitting as true; the save flush runs last.
        _isApplicationQuitting = true;

        OnApplicationQuitEvent.Invoke();

        SaveLoadManager.Instance.ForceFlush();
    }
}
