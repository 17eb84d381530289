/*
 * Scene singleton that decides whether the space jump is available. A list of condition components
 * is checked in order and the result stored in JumpStatus, which an override can force.
 * OnJumpStatusChanged fires only when the effective value flips, and its listener shows or hides
 * the info marker. Initialize runs when the instance is first found or assigned; it hands each
 * condition a recheck callback, hooks cell changes made by a jump, and optionally computes the
 * status right away. Two further condition lists drive a notification recheck and a sector-cleared
 * message.
 */
using System.Collections.Generic;
using UnityEngine;

public class GalaxySpaceJumpManager : MonoBehaviour
{
    static GalaxySpaceJumpManager _instance;
    public static GalaxySpaceJumpManager Instance
    {
        get
        {
            // Lookup on first access also initializes the found instance, so any caller of
            // Instance gets a manager with its conditions wired even before its Awake.
            if (_instance == null)
            {
                _instance = FindObjectOfType<GalaxySpaceJumpManager>();
                if (_instance)
                {
                    _instance.Initialize();
                }
            }
            return _instance;
        }
        private set
        {
            _instance = value;
            _instance.Initialize();
        }
    }
    /// <summary>
    /// Only the registered instance clears the event and the condition list, so a destroyed
    /// duplicate leaves the live manager intact.
    /// </summary>
    private void OnDestroy()
    {
        if (_instance == this)
        {
            OnJumpStatusChanged.ClearDelegate();
            JumpConditions.Clear();
            _instance = null;
        }
    }
    
    [SerializeField] bool _jumpStatus;

    public bool JumpStatus
    {
        // The stored value is ignored while UseOverrideJumpStatus is true.
        get { return UseOverrideJumpStatus ? OverrideJumpStatusValue : _jumpStatus;}
        set
        {
            // Effective values are compared before and after the change. A change to _jumpStatus
            // while the override is active is stored but raises no event.
            if (_jumpStatus != value)
            {
                var oldJumpStatus = JumpStatus;
                _jumpStatus = value;
                var newJumpStatus = JumpStatus;
                if (newJumpStatus != oldJumpStatus)
                {
                    OnJumpStatusChanged.Invoke(newJumpStatus);
                }
            }
        }
    }

    bool _useOverrideJumpStatus;
    public bool UseOverrideJumpStatus
    {
        get { return _useOverrideJumpStatus; }
        set
        {
            if (value != _useOverrideJumpStatus)
            {
                var oldJumpStatus = JumpStatus;
                _useOverrideJumpStatus = value;
                var newJumpStatus = JumpStatus;
                if (newJumpStatus != oldJumpStatus)
                {
                    OnJumpStatusChanged.Invoke(newJumpStatus);
                }
            }
        }
    }

    bool _overrideJumpStatusValue;
    public bool OverrideJumpStatusValue
    {
        get { return _overrideJumpStatusValue; }
        set
        {
            if (value != _overrideJumpStatusValue)
            {
                var oldJumpStatus = JumpStatus;
                _overrideJumpStatusValue = value;
                var newJumpStatus = JumpStatus;
                if (newJumpStatus != oldJumpStatus)
                {
                    OnJumpStatusChanged.Invoke(newJumpStatus);
                }
            }
        }
    }

    /// <summary>
    /// The order prevents an event for an intermediate state. Turning the override on sets its
    /// value first, which is hidden while the override is off, then enables it. Turning it off
    /// disables it first, so the value change that follows is hidden. For example, with the
    /// override off, stored status true and a call (true, false), the value is set silently, then
    /// enabling flips true to false and raises one event.
    /// </summary>
    public void SetOverrideJump(bool use, bool value)
    {
        if (UseOverrideJumpStatus == use)
        {
            OverrideJumpStatusValue = value;
        }
        else if(!UseOverrideJumpStatus)
        {
            OverrideJumpStatusValue = value;
            UseOverrideJumpStatus = use;
        }
        else
        {
            UseOverrideJumpStatus = use;
            OverrideJumpStatusValue = value;
        }
    }
    
    public bool PrecalculateJumpStatusOnInitialize = true;
    public string CanJumpMessage = "Space Jump is ready";
    public string CannotJumpMessage = "Not Available";

    public SafeEvent<bool> OnJumpStatusChanged = new SafeEvent<bool>();

    /// <summary>
    /// The message defaults to CanJumpMessage and becomes the first failing condition's message;
    /// later conditions are not asked. The returned value is the effective JumpStatus, so under an
    /// override it can differ from the conditions' result.
    /// </summary>
    public bool GetCurrentJumpStatus(out string message)
    {
        message = CanJumpMessage;
        bool status = true;
        for (int i = 0; i < JumpConditions.Count; i++)
        {
            if (!JumpConditions[i].CanJump())
            {
                message = JumpConditions[i].GetJumpMessage();
                status = false;
                break;
            }
        }

        JumpStatus = status;
        return JumpStatus;
    }

    private bool GetCurrentJumpStatusOnly()
    {
        for (int i = 0; i < JumpConditions.Count; i++)
        {
            if (!JumpConditions[i].CanJump())
            {
                return false;
            }
        }
        return true;
    }
    private bool GetCurrentJumpNotificationStatusOnly()
    {
        for (int i = 0; i < JumpNotificationConditions.Count; i++)
        {
            if (!JumpNotificationConditions[i].CanJump())
            {
                return false;
            }
        }
        return true;
    }

    private bool GetCurrentSectorClearStatus()
    {
        for (int i = 0; i < SectorClearNotificationConditions.Count; i++)
        {
            if (!SectorClearNotificationConditions[i].CanJump())
            {
                return false;
            }
        }
        return true;
    }

    public List<SpaceJumpConditionAbstract> JumpConditions = new List<SpaceJumpConditionAbstract>();
    public List<SpaceJumpConditionAbstract> JumpNotificationConditions = new List<SpaceJumpConditionAbstract>();
    public List<SpaceJumpConditionAbstract> SectorClearNotificationConditions = new List<SpaceJumpConditionAbstract>();

    [Header("Notification")] 
    public bool DisplayNotificationMessageOnJumpAvailable = true;

    /// <summary>
    /// Assigning through Instance runs Initialize. If the getter already found this object,
    /// _instance equals this and nothing runs again.
    /// </summary>
    void Awake()
    {
        // Initializes static variables if they haven't already been set
        if (!_instance)
        {
            Instance = this;
        }
        else
        {   
            // Ensures only one instance of GalaxySpaceJumpManager exists.
            if (_instance != this)
            {
                Debug.LogError("Duplicate GalaxySpaceJumpManager, destroying the second one");
                Destroy(gameObject);
            }
        }
    }
    
    public void Initialize()
    {
        PortalTransitionManager.Instance.OnCellChangedByJump.AddListener(OnCellChangedByJumpListener);
        // Conditions receive their callbacks before the optional first recheck, so each is set up
        // when CanJump is first asked.
        for (int i = 0; i < JumpConditions.Count; i++)
        {
            JumpConditions[i].Initialize(CallbackToRecheckCondition);;
        }
        for (int i = 0; i < JumpNotificationConditions.Count; i++)
        {
            JumpNotificationConditions[i].Initialize(CallbackToRecheckNotificationCondition);
        }
        for (int i = 0; i < SectorClearNotificationConditions.Count; i++)
        {
            SectorClearNotificationConditions[i].Initialize(CallbackToRecheckSectorClearCondition);
        }
        
        OnJumpStatusChanged.AddListener(OnJumpStatusChangedListener);
        
        if(PrecalculateJumpStatusOnInitialize)
            CallbackToRecheckCondition();
    }

    /// <summary>
    /// Condition components call this when their state may have changed. It recomputes without
    /// messages and leaves it to the JumpStatus setter to decide whether to raise the event.
    /// </summary>
    void CallbackToRecheckCondition()
    {
        JumpStatus = GetCurrentJumpStatusOnly();
    }
    void CallbackToRecheckNotificationCondition() {}
    /// <summary>
    /// Shows the sector-cleared message only when every sector-clear condition passes. It shows
    /// again on each later callback that finds them all passing.
    /// </summary>
    void CallbackToRecheckSectorClearCondition()
    {
        if (GetCurrentSectorClearStatus())
        {
            InfoDisplayManager.Instance.ShowSectorCleared();
        }
    }

    /// <summary>
    /// The marker is shown when the jump becomes available, except inside a boss sector; if the
    /// player has no current cell it is still shown. It is hidden when the jump becomes
    /// unavailable. Both cases require DisplayNotificationMessageOnJumpAvailable.
    /// </summary>
    void OnJumpStatusChangedListener(bool value)
    {
        if (value)
        {
            if (DisplayNotificationMessageOnJumpAvailable)
            {
                if (GalaxyHexCellDiscoveryTracker.Instance)
                {
                    var cell = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
                    if (cell != null)
                    {
                        if (!cell.MySector.IsBossSector)
                        {
                            InfoDisplayManager.Instance.SetMarker(true);
                        }
                        else
                        {
                            InfoDisplayManager.Instance.SetMarker(false);
                        }
                    }
                    else
                    {
                        InfoDisplayManager.Instance.SetMarker(true);
                    }
                }
                else
                {
                    Debug.LogError("GalaxyHexCellDiscoveryTracker is null", gameObject);
                }
            }
        }
        else
        {
            if (DisplayNotificationMessageOnJumpAvailable)
            {
                InfoDisplayManager.Instance.SetMarker(false);
            }
        }

        Debug.Log("Jump status changed - " + value);
    }

    /// <summary>
    /// Conditions get the cell change before the recheck, so ones that reset on a new sector, such
    /// as the timed condition, are already reset when CanJump is asked.
    /// </summary>
    void OnCellChangedByJumpListener(GalaxyHexCell oldCell, GalaxyHexCell newCell)
    {
        for (int i = 0; i < JumpConditions.Count; i++)
        {
            JumpConditions[i].NotifyCellChanged(oldCell, newCell);
        }
        CallbackToRecheckCondition();
    }
}
