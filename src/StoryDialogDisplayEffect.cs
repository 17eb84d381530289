/*
 * Trigger effect that shows a story dialog from the first displayable entry of TriggerDataList,
 * either at a fixed position or for the player who set it off. Availability combines a use limit
 * with each entry's CanDisplay and, for entries that do not interrupt engagement, the player not
 * being engaged. CheckAvailable turns that result into OnAvailable or OnNotAvailable. It runs
 * again on seen-dialog updates, when the state leaves Engaged, and after a trigger.
 */
using UnityEngine;
using UnityEngine.Events;
using Belvaren.Systems.TriggerEffect;
using System.Collections.Generic;

public class StoryDialogDisplayEffect : AbstractEffect
{
    [Header("Dialog Data")]
    public int AllowedTriggerCount;
    public List<StoryDialogTriggerData> TriggerDataList = new List<StoryDialogTriggerData>();

    [Header("Events")]
    public bool CheckAvailableOnFirstEnable = true;
    public bool UseCheckAfterTrigger = true;
    public UnityEvent OnAvailable = new UnityEvent();
    public UnityEvent OnNotAvailable = new UnityEvent();

    [Header("Custom data")]
    public bool UseCustomPosition;
    public Transform CustomPositionTransform;
    public bool DisableThisGameObjectIfCantDisplayAny;

    [Header("Runtime")]
    public int CurrentTriggerCount;
    private bool _needsEngagementTracking = false;


    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        if (CheckAvailableOnFirstEnable)
        {
            CheckAvailable();
        }
    }

    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();

        // Reset on spawn, so the limit counts triggers per spawn.
        CurrentTriggerCount = 0;

        // Engagement changes matter only if some entry waits for the player to stop being engaged,
        // so the listener is added only in that case. OnDespawnDisable removes it under the same
        // flag.
        foreach (StoryDialogTriggerData triggerData in TriggerDataList)
        {
            if (!triggerData.InterruptsEngagement)
            {
                _needsEngagementTracking = true;
                break;
            }
        }

        if(_needsEngagementTracking)
        {
            PlayerEngagementRuntimeManager.Instance.OnStateChanged.AddListener(PlayerEngagementStateChangeListener);
        }

        // Uses the check that ignores engagement, so an entry held back only by engagement does
        // not switch the object off.
        if (DisableThisGameObjectIfCantDisplayAny && !CanDisplayAnyRegardlessOfEngagement)
        {
            gameObject.SetActive(false);
        }
    }

    private void PlayerEngagementStateChangeListener(PlayerEngagementStateType oldState, PlayerEngagementStateType newState)
    {
        // Leaving Engaged can unblock a non-interrupting entry, so availability is checked again
        // on any change to another state.
        if(newState != PlayerEngagementStateType.Engaged)
        {
            CheckAvailable();
        }
    }

    protected override void OnEachEnable()
    {
        base.OnEachEnable();
        
        // Added on every enable and removed on every disable, so only active instances react to
        // seen-dialog updates.
        PlayerReferenceManager.Instance.OnUpdateSeenDialogIDTunnelEvent.AddListener(OnUpdateSeenDialogIDListener);
    }

    protected override void OnEachDisable()
    {
        base.OnEachDisable();

        PlayerReferenceManager.Instance.OnUpdateSeenDialogIDTunnelEvent.RemoveListener(OnUpdateSeenDialogIDListener);
    }

    protected override void OnDespawnDisable()
    {
        base.OnDespawnDisable();

        if(_needsEngagementTracking)
        {
            PlayerEngagementRuntimeManager.Instance.OnStateChanged.RemoveListener(PlayerEngagementStateChangeListener);
        }
    }

    private void OnUpdateSeenDialogIDListener(string id)
    {
        CheckAvailable();
    }

    public void CheckAvailable()
    {
        if (IsAvailable)
        {
            OnAvailable.Invoke();
        }
        else
        {
            OnNotAvailable.Invoke();
        }
    }

    public bool IsAvailable
    {
        get
        {
            if (!CanTriggerByCount)
            {
                return false;
            }

            if (GetValidTriggerDisplayIndex(true) == -1)
            {
                return false;
            }

            return true;
        }
    }

    private bool CanTriggerByCount
    {
        get
        {
            // For example, AllowedTriggerCount 2 with CurrentTriggerCount 2 fails, while
            // AllowedTriggerCount 0 always passes.
            if (AllowedTriggerCount > 0 && CurrentTriggerCount >= AllowedTriggerCount)
            {
                return false;
            }

            return true;
        }
    }

    public bool CanDisplayAnyRegardlessOfEngagement
    {
        get
        {
            if (!CanTriggerByCount)
            {
                return false;
            }

            if (GetValidTriggerDisplayIndex(false) == -1)
            {
                return false;
            }

            return true;
        }
    }
    /// <summary>
    /// Returns the index of the first entry whose CanDisplay passes, or -1. Only that first entry
    /// is considered: if it does not interrupt and the player is engaged, the result is -1 even
    /// when a later interrupting entry could display. Passing false skips the engagement test.
    /// </summary>
    protected int GetValidTriggerDisplayIndex(bool checkEngagement)
    {
        int displayIndex = -1;
        for (int i = 0; i < TriggerDataList.Count; i++)
        {
            if (TriggerDataList[i].CanDisplay())
            {
                if (!checkEngagement ||
                    TriggerDataList[i].InterruptsEngagement ||
                    PlayerEngagementRuntimeManager.Instance.CurrentState != PlayerEngagementStateType.Engaged)
                {
                    displayIndex = i;
                }
                break;
            }
        }

        return displayIndex;
    }

    public override void Trigger(GameObject gameObject)
    {
        int displayIndex = GetValidTriggerDisplayIndex(true);
        // The index and the count are checked again at trigger time, independent of the last
        // CheckAvailable result.
        if(CanTriggerByCount && displayIndex != -1)
        {
            StoryDialogData storyDialogData = TriggerDataList[displayIndex].GetStoryDialogData;

            CurrentTriggerCount++;

            if(UseCustomPosition)
            {
                Vector3 centerPos = Vector3.zero;
                // A missing custom transform logs an error and falls back to this effect's own
                // position.
                if (CustomPositionTransform == null)
                {
                    Debug.LogError("CustomPositionTransform is null, using the position of trigger object \"" + name + "\"", gameObject);
                    centerPos = transform.position;
                }
                else
                {
                    centerPos = CustomPositionTransform.position;
                }

                GameLogic.Instance.GetState<GameStateStoryDialog>().ShowDialog(storyDialogData, centerPos);
            }
            else
            {
                // Stays -1 when the triggering object has no PlayerInterface on itself or its
                // parents.
                int playerID = -1;
                PlayerInterface playerInterface = gameObject.GetComponentInParent<PlayerInterface>();
                if (playerInterface != null)
                {
                    playerID = playerInterface.PlayerID;
                }
                GameLogic.Instance.GetState<GameStateStoryDialog>().ShowDialog(storyDialogData, playerID);
            }

            // Checking again after the count has gone up lets a reached limit fire OnNotAvailable
            // at once.
            if (UseCheckAfterTrigger)
            {
                CheckAvailable();
            }
        }
    }
}
