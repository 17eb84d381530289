/*
 * Lazily created singleton that owns the GlobalProgressionManager and survives scene loads.
 * Instance builds a new GameObject with this component when none exists; OnEnable then claims the
 * slot and initializes, while a second copy destroys its own component.
 */
using UnityEngine;

public class AccountReferenceManager : MonoBehaviour
{
    #region Inspector
    public GlobalProgressionManager GlobalProgressionManager;
    #endregion

    #region Singleton

    private static AccountReferenceManager _instance;

    const bool USE_SESSION_ANALYTICS = true;
    
    public static AccountReferenceManager RawInstance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Unlike RawInstance, reading this property can create the manager as a side effect.
    /// </summary>
    public static AccountReferenceManager Instance 
    {
        get
        {
            if (_instance == null)
            {
                SetupInstance();
            }

            return _instance;
        }
    }

    /// <summary>
    /// AddComponent runs OnEnable at once on an active object, so a manager made by SetupInstance
    /// is already registered and initialized before SetupInstance's own assignment.
    /// </summary>
    private void OnEnable()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
        }
        else if (_instance == null)
        {
            _instance = this;
            Initialize();
        }
    }

    public static void SetupInstance()
    {
        if (RawInstance == null)
        {
            _instance = new GameObject("AccountReferenceManager").AddComponent<AccountReferenceManager>();
        }
    }
    #endregion

    private void Initialize()
    {
        if (GlobalProgressionManager == null)
        {
            GlobalProgressionManager = new GlobalProgressionManager();
        }
        GlobalProgressionManager.Initialize();
        
        DontDestroyOnLoad(this.gameObject);
    }
}
