/*
 * Persistent singleton wrapping Unity's Cursor API. It switches among the textured cursors in
 * CursorDataList by index and sets visibility and lock state. Update reapplies
 * CustomCursorLockMode each frame unless that mode is None. It also keeps the cursor hidden each
 * frame while CurrentCursorVisibilityMode is false, so only SetCursorVisibility(true) shows it for
 * longer than a frame. Instance creates the manager on demand from a Resources prefab, and Awake
 * discards duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomCursorManager : SingletonBehaviour
{

    /// <summary>
    /// Hotspot is the pixel within Texture that marks the click point.
    /// </summary>
    [System.Serializable] public class CursorData
    {
        public Texture2D Texture;
        public Vector2 Hotspot;
    }
    private static CustomCursorManager _instance;
    public static CustomCursorManager Instance
    {
        get
        {
            Initialize();
            return _instance;
        }
    }

    public override void SInitialize()
    {
        Initialize();
    }
    public static void Initialize()
    {
        if (!_instance)
        {
            _instance = FindObjectOfType<CustomCursorManager>();
            if (_instance == null)
            {
                _instance = ((GameObject)Instantiate(Resources.Load(ResourcePath))).GetComponent<CustomCursorManager>();
            }
        }
    }

    public static string ResourcePath = "CustomCursorManager";

    public bool SetCursorOnAwake = false;
    public bool CurrentCursorVisibilityMode = false;
    public List<CursorData> CursorDataList= new List<CursorData>();
    /// <summary>
    /// -1 means the default system cursor.
    /// </summary>
    public int CurrentCursorIndex = -1;

    public bool SetCursorLockModeOnAwake = true;
    public CursorLockMode CustomCursorLockMode = CursorLockMode.Confined;
    public bool ResetCursorLockModeOnApplicationResume = true;

    public void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        if (_instance == this)
        {
            DontDestroyOnLoad(gameObject);
            // Runs only on the surviving instance, so a duplicate never touches the cursor.
            CustomAwake();
        }
        else
        {
            Debug.LogWarning("Duplicate CustomCursorManager, deleting the second one");
            Destroy(gameObject);
        }
    }

    private void CustomAwake()
    {
        if (SetCursorOnAwake)
        {
            SetCursor(CurrentCursorIndex);
        }
        if (SetCursorLockModeOnAwake)
        {
            SetCursorLockMode(CustomCursorLockMode);
        }
    }

    void Update()
    {
        if (CustomCursorLockMode != CursorLockMode.None)
        {
            SetCursorLockMode(CustomCursorLockMode);
        }
        if (CurrentCursorVisibilityMode == false)
        {
            SetCursorVisibility(CurrentCursorVisibilityMode);
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (ResetCursorLockModeOnApplicationResume)
            {
                SetCursorLockMode(CustomCursorLockMode);
            }
        }
    }

    public void ClearCursor()
    {
        CurrentCursorIndex = -1;
        // A null texture restores the system cursor.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    public void SetCursor(int index)
    {
        
        // Any index outside CursorDataList, including -1, falls back to the system cursor.
        if (index < 0 || CursorDataList.Count <= index)
        {
            ClearCursor();
        }
        else
        {
            CurrentCursorIndex = index;
            SetCursor(CursorDataList[index]);
        }
    } 

    public void SetCursor(CursorData data)
    {
        Cursor.SetCursor(data.Texture, data.Hotspot, CursorMode.Auto);
    }

    public void SetCursorVisibility(bool visible)
    {
        CurrentCursorVisibilityMode = visible;
        Cursor.visible = visible;
    }

    public void SetCursorLockMode(CursorLockMode mode)
    {
        Cursor.lockState = mode;
    }


    public void SetCursorLock(bool locked)
    {
        // CustomCursorLockMode is left as it is, so when it is not None the next Update overrides
        // this lock state.
        Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
    }
}
