/*
 * A scene-persistent singleton that turns game, player, lobby, galaxy-cell and camera events into
 * story dialogs. Every handler passes a trigger list from StoryDialogDataManager to
 * GetValidTrigger, which picks the first entry that can display, and the result goes to
 * GameStateStoryDialog. CheckCreate finds or creates the instance and calls Initialize once, and
 * Initialize makes the long-lived subscriptions. Each time loading ends in the lobby or playing
 * state, the game-state listener attaches the lobby or galaxy listeners. Camera enter/exit
 * handling is attached after a delay by a coroutine. The enemy custom-tag lists are copied lazily
 * and their entries are consumed as they fire.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using StatSystem;

public class StoryDirectorRuntimeManager : MonoBehaviour
{
    #region singleton

    private static StoryDirectorRuntimeManager _instance;

    public static StoryDirectorRuntimeManager Instance
    {
        get
        {
            CheckCreate();
            return _instance;
        }
    }

    /// <summary>
    /// Initialize runs only on the branch where _instance was null, so subscriptions are made once
    /// for each instance found or created here. A component already in the scene is adopted rather
    /// than duplicated.
    /// </summary>
    public static void CheckCreate()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<StoryDirectorRuntimeManager>();

            if (_instance == null)
                _instance = new GameObject("StoryDirectorRuntimeManager").AddComponent<StoryDirectorRuntimeManager>();

            _instance.Initialize();

            DontDestroyOnLoad(_instance.gameObject);
        }
    }

    #endregion

    /// <summary>
    /// Sector of the player's cell as last recorded. It is set to null on each galaxy entry, set by
    /// the one-shot first-cell listener, and compared in CellChangeListener to tell sector changes
    /// from moves within a sector.
    /// </summary>
    private GalaxySector _currentSector;

    /// <summary>
    /// Private copies of the data manager's custom-tag lists, built on first use and never rebuilt
    /// here. Removing a matched entry affects only the copy, so each tag fires at most once while
    /// this instance lives.
    /// </summary>
    private StoryDialogCustomTagList _galaxyEnemyEnterScreenDataList;
    private StoryDialogCustomTagList _galaxyEnemyDiedSpecificDataList;

    /// <summary>
    /// Tutorial listeners are subscribed only while their progression flag is unset. The key-count
    /// and travel listeners are subscribed unconditionally.
    /// </summary>
    private void Initialize()
    {
        GameLogic.Instance.OnStateChanged.AddListener(OnGameStateChangedListener);

        if (!AccountReferenceManager.Instance.GlobalProgressionManager.Data.DidSeeTutorialRevive)
            PlayerReferenceManager.Instance.OnPlayerDowned.AddListener(OnPlayerDownedListener);

        if (!AccountReferenceManager.Instance.GlobalProgressionManager.Data.DidSeeTutorialComponentSpent)
            PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.OnAnyPlayerWeaponComponentBreak.AddListener(OnAnyPlayerWeaponComponentBreakListener);

        PlayerReferenceManager.Instance.SharedPlayerKeyManager.OnCurrentGalaxyPortalKeyCountChange.AddListener(OnCurrentKeyCountChangedListener);

        PlayerReferenceManager.Instance.OnTravelToPositionDone.AddListener(OnTravelToPositionDoneListener);
    }

    #region tutorial

    /// <summary>
    /// Marks the tutorial seen before looking for a dialog. When a dialog is found it is shown with
    /// InterruptAndStay and the listener stays subscribed; when none can display, the listener
    /// unsubscribes itself.
    /// </summary>
    private void OnAnyPlayerWeaponComponentBreakListener(PlayerOwnershipData playerData)
    {
        AccountReferenceManager.Instance.GlobalProgressionManager.Data.DidSeeTutorialComponentSpent = true;

        var validTrigger = GetValidTrigger( StoryDialogDataManager.Instance.TutorialComponentSpentTriggerDataList );

        if (validTrigger != null)
            GameLogic.Instance.GetState<GameStateStoryDialog>().ShowDialog(validTrigger, StoryDialogFlowType.InterruptAndStay);
        else
            PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.OnAnyPlayerWeaponComponentBreak.RemoveListener(OnAnyPlayerWeaponComponentBreakListener);
    }

    private void OnPlayerDownedListener(PlayerData playerData)
    {
        // With one or fewer active players the handler returns before setting the flag, so the
        // revive tutorial stays pending for a later multiplayer down.
        if (PlayerReferenceManager.Instance.ActivePlayerCount <= 1)
            return;

        AccountReferenceManager.Instance.GlobalProgressionManager.Data.DidSeeTutorialRevive = true;

        var validTrigger = GetValidTrigger( StoryDialogDataManager.Instance.TutorialPlayerDownTriggerDataList );

        if (validTrigger != null)
            GameLogic.Instance.GetState<GameStateStoryDialog>().ShowDialog(validTrigger, StoryDialogFlowType.InterruptAndStay);
        else
            PlayerReferenceManager.Instance.OnPlayerDowned.RemoveListener(OnPlayerDownedListener);

    }

    #endregion

    #region checkers

    public bool HasValidTrigger(List<StoryDialogTriggerData> list)
    {
        return GetValidTrigger(list) != null;
    }

    /// <summary>
    /// Linear scan that stops at the first entry whose CanDisplay is true. An empty list, or one
    /// with no displayable entry, yields null.
    /// </summary>
    public StoryDialogData GetValidTrigger(List<StoryDialogTriggerData> list)
    {
        int validDataIndex = -1;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].CanDisplay())
            {
                validDataIndex = i;
                break;
            }
        }

        if (validDataIndex == -1)
            return null;
        else
            return list[validDataIndex].GetStoryDialogData;
    }

    #endregion

    #region callers

    private void CallStoryData(List<StoryDialogTriggerData> triggerData )
    {
        StoryDialogData targetStoryData = GetValidTrigger(triggerData);

        if (targetStoryData != null)
            GameLogic.Instance.GetState<GameStateStoryDialog>().ShowDialog(targetStoryData);
    }

    /// <summary>
    /// This overload reports whether a dialog was actually shown, which lets the camera-trigger
    /// path stop after the first shown dialog.
    /// </summary>
    private bool CallStoryData(List<StoryDialogTriggerData> triggerData, Vector3 focusPosition)
    {
        StoryDialogData targetStoryData = GetValidTrigger(triggerData);

        if (targetStoryData != null)
        {
            GameLogic.Instance.GetState<GameStateStoryDialog>().ShowDialog(targetStoryData, focusPosition);
            return true;
        }

        return false;
    }

    #endregion

    #region main listeners

    /// <summary>
    /// Three independent checks. Lobby and galaxy hookups both require that the previous state came
    /// from or was loading. Entering the all-dead or loading state only stops a pending camera
    /// setup coroutine.
    /// </summary>
    private void OnGameStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
    {
        // lobby enter listeners
        if (GameStateLoading.CameFromOrIsLoading(oldState) && newState is GameStateLobby)
        {
            LobbySpaceStationManager lm = FindObjectOfType<LobbySpaceStationManager>();

            lm.Events.AllPlayersInHallway.Enter.AddListener(OnLobbyAllPlayersInHallwayListener);
            lm.Events.AllPlayersOut.Enter.AddListener(OnLobbyAllPlayersOutsideListener);

            lm.Events.OnFirstPlayerSelectPilot.AddListener(OnLobbyPilotSelect);
            lm.Events.OnFirstPlayerSelectShip.AddListener(OnLobbyShipSelect);
        }

        // galaxy enter listeners
        if (GameStateLoading.CameFromOrIsLoading(oldState) && newState is GameStatePlaying)
        {
            // Cleared so the first cell change of this galaxy visit records the starting sector
            // instead of comparing with the previous visit.
            _currentSector = null;

            if (GalaxyHexCellDiscoveryTracker.HasInstance)
            {
                GalaxyHexCellDiscoveryTracker.Instance.OnFirstCellIDChanged.AddListener(FirstCellChangeListener);
                GalaxyHexCellDiscoveryTracker.Instance.OnCellIDChanged.AddListener(CellChangeListener);
                GalaxyHexCellDiscoveryTracker.Instance.OnEnterNewCell.AddListener(NewCellEnterListener);

                SectorRegistrationRuntimeManager.Instance.OnSectorIDTagEmptied.AddListener(OnSectorIDTagEmptied);
            }

            // Started by name so the StopCoroutine call with the same string can cancel it if the
            // state changes before the delay ends.
            StartCoroutine("CameraTrackingSetupCRT");
        }

        // listener removal
        if (newState is GameStateAllPlayersDead ||
            newState is GameStateLoading
            )
        {
            StopCoroutine("CameraTrackingSetupCRT");
        }
    }

    private IEnumerator CameraTrackingSetupCRT()
    {
        // The delay comes from data; camera listeners are not attached until it has passed.
        yield return new WaitForSeconds( StoryDialogDataManager.Instance.WaitForCameraTrackingSetupTime );
        CameraTrackingSetup();
    }

    private void CameraTrackingSetup()
    {
        // object enter / exit listeners
        CameraObjectTriggerManager manager = CameraManager.Instance.GetComponentInChildren<CameraObjectTriggerManager>();

        // Subscribes first, then replays transforms that the manager collected before anyone
        // listened. The list is copied because it is cleared before the loop, and polling is
        // switched off so the manager stops adding to it. The loop stops at the first replayed
        // object that shows a dialog, and the rest of the snapshot is dropped.
        if (manager != null)
        {
            manager.OnObjectEnteredTrigger.AddListener(OnObjectEnteredTriggerListener);
            manager.OnObjectExitedTrigger.AddListener(OnObjectExitedTriggerListener);

            var poll = new List<Transform>( manager.EnteredBeforePoll );

            manager.ShouldPoll = false;
            manager.EnteredBeforePoll.Clear();

            for (int i = 0; i < poll.Count; i++)
            {
                bool doUnschedule = ObjectEnteredTriggerProcess(poll[i]);
                if (doUnschedule)
                    break;
            }
        }
        else
        {
            Debug.LogError("Camera Object Trigger Manager is null!");
        }
    }

    private void OnCurrentKeyCountChangedListener(int oldCount, int newCount)
    {
        // Only increases during play trigger the key-pickup dialog; for example 2→3 fires, while
        // 3→2 or a change outside GameStatePlaying is ignored.
        if (newCount > oldCount && GameLogic.Instance.CurrentState is GameStatePlaying)
        {
            CallStoryData(StoryDialogDataManager.Instance.GalaxyKeyPickupDataList);
        }
    }

    private void OnSectorIDTagEmptied(int sectorID, int tagID)
    {
        // Reacts only when the emptied sector is the player's current sector and the tag ID maps
        // back to the string "Enemy". Other known tags log a warning, and IDs missing from the
        // reverse dictionary are ignored silently.
        if (sectorID == GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell().MySector.ID)
        {
            if (SectorRegistrationRuntimeManager.Instance.SharedTagDictionaryReverse.ContainsKey(tagID))
            {
                string tagStr = SectorRegistrationRuntimeManager.Instance.SharedTagDictionaryReverse[tagID];

                if (tagStr.Equals("Enemy"))
                {
                    CallStoryData(StoryDialogDataManager.Instance.GalaxySectorClearDataList);
                }
                else
                {
                    Debug.LogWarning("Sector id emptied - not interested in tag \"" + tagStr);
                }
            }
        }
    }

    // observer check for custom tags
    // object of interest became visible
    private void OnObjectEnteredTriggerListener(Transform t)
    {
        ObjectEnteredTriggerProcess(t);
    }

    /// <summary>
    /// Finds the owning sector, including inactive parents. The sector's custom tags are tried in
    /// order, and the first one that CheckTag matches (index ≥ 0) is removed from the local copy
    /// before its dialog list is tried. The tag is therefore consumed even when no dialog in it can
    /// display. Returns true only if a dialog was shown, focused on the object's position.
    /// </summary>
    private bool ObjectEnteredTriggerProcess(Transform t)
    {
        if (_galaxyEnemyEnterScreenDataList == null)
        {
            _galaxyEnemyEnterScreenDataList =  new StoryDialogCustomTagList();
            _galaxyEnemyEnterScreenDataList.CustomTagTriggerList = new List<StoryDialogCustomTagList.StoryDialogCustomTagTrigger>(StoryDialogDataManager.Instance.GalaxyEnemyEnterScreenDataList.CustomTagTriggerList);
        }

        var sector = t.GetComponentInParent<SectorRegistrationBase>(true);

        if (sector != null)
        {
            StoryDialogCustomTagList localTags = _galaxyEnemyEnterScreenDataList;

            for (int i = 0; i < sector.CustomTags.Count; i++)
            {
                int index = localTags.CheckTag(sector.CustomTags[i]);

                if (index >= 0)
                {
                    List<StoryDialogTriggerData> triggerData = localTags.CustomTagTriggerList[index].DialogList;
                    localTags.CustomTagTriggerList.RemoveAt(index);
                    return CallStoryData(triggerData, t.position);
                }
            }
        }

        return false;
    }

    // observer check for story removal
    private void OnObjectExitedTriggerListener(Transform t)
    {
        ObjectExitedTriggerProcess(t);
    }

    /// <summary>
    /// Same tag-consuming lookup as the enter path, used for the death list. It is skipped while
    /// the sector's DestroyableStatEntity is alive, so an object that merely leaves the view keeps
    /// its tag available.
    /// </summary>
    private bool ObjectExitedTriggerProcess(Transform t)
    {
        var sector = t.GetComponentInParent<SectorRegistrationBase>();

        if (_galaxyEnemyDiedSpecificDataList == null)
        {
            _galaxyEnemyDiedSpecificDataList = new StoryDialogCustomTagList();
            _galaxyEnemyDiedSpecificDataList.CustomTagTriggerList = new List<StoryDialogCustomTagList.StoryDialogCustomTagTrigger>(StoryDialogDataManager.Instance.GalaxyEnemyDiedSpecificDataList.CustomTagTriggerList);
        }

        // if real sector is destroyed (acting like enemy died) - start new trigger
        if (sector != null)
        {
            DestroyableStatEntity destroyable = sector.GetComponentInChildren<DestroyableStatEntity>(true);
            
            if (destroyable.IsAlive)
                return false;

            // do some checks with unlocalized strings
            StoryDialogCustomTagList localTags = _galaxyEnemyDiedSpecificDataList;

            for (int i = 0; i < sector.CustomTags.Count; i++)
            {
                int index = localTags.CheckTag(sector.CustomTags[i]);

                if (index >= 0)
                {
                    List<StoryDialogTriggerData> triggerData = localTags.CustomTagTriggerList[index].DialogList;
                    localTags.CustomTagTriggerList.RemoveAt(index);
                    return CallStoryData(triggerData, t.position);
                }
            }

            // custom message was not found, skipping
        }

        return false;
    }

    private void OnLobbyPilotSelect()
    {
        CallStoryData(StoryDialogDataManager.Instance.LobbyPilotAcceptTriggerDataList);
    }

    private void OnLobbyShipSelect()
    {
        CallStoryData(StoryDialogDataManager.Instance.LobbyShipAcceptTriggerDataList);
    }

    private void OnLobbyAllPlayersOutsideListener()
    {
        CallStoryData(StoryDialogDataManager.Instance.LobbyOutsideTriggerDataList);
    }

    private void OnLobbyAllPlayersInHallwayListener()
    {
        CallStoryData(StoryDialogDataManager.Instance.LobbyHallwayTriggerDataList);
    }

    /// <summary>
    /// One-shot: the listener removes itself, then records the starting sector so later cell
    /// changes have something to compare with.
    /// </summary>
    private void FirstCellChangeListener(Point2Int oldCell, Point2Int newCell)
    {
        GalaxyHexCellDiscoveryTracker.Instance.OnFirstCellIDChanged.RemoveListener(FirstCellChangeListener);

        _currentSector = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell().MySector;
    }

    private void NewCellEnterListener(Point2Int oldCell, Point2Int newCell)
    {
        GalaxyHexCell newPlayerCell = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
        // Only Portal and PortalAndArrival cells count as portal discovery; other content types
        // show nothing.
        if (newPlayerCell.ContentType == SituationGameplayContentType.Portal || newPlayerCell.ContentType == SituationGameplayContentType.PortalAndArrival)
        {
            CallStoryDataForPortalDiscovery();
        }
    }

    private void CellChangeListener(Point2Int oldCell, Point2Int newCell)                 
    {
        GalaxyHexCell newPlayerCell = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
        GalaxySector newSector      = newPlayerCell.MySector;

        // A move into another sector only records the new sector and shows nothing. The cell-enter
        // dialog fires only for moves within the same sector: A→A shows it, A→B does not.
        if (newSector != _currentSector)
        {
            _currentSector = newSector;
        }
        else
        {
            EnterCellListener(newPlayerCell);
        }
    }

    private void EnterCellListener(GalaxyHexCell cell)
    {
        CallStoryData(StoryDialogDataManager.Instance.GalaxyCellEnterTriggerDataList);
    }

    /// <summary>
    /// Completion of travel to a position is what triggers the sector-enter dialog list.
    /// </summary>
    private void OnTravelToPositionDoneListener()
    {
        CallStoryData(StoryDialogDataManager.Instance.GalaxySectorEnterTriggerDataList);
    }

    #endregion

    #region public callers

    /// <summary>
    /// Returns the chosen data without showing it, leaving display to the caller; null when no
    /// entry can display.
    /// </summary>
    public StoryDialogData GetStoryDataForLobbyEnter()
    {
        return GetValidTrigger(StoryDialogDataManager.Instance.LobbyEnterTriggerDataList);
    }
    
    public StoryDialogData GetStoryDataForGalaxyEnter()
    {
        return GetValidTrigger(StoryDialogDataManager.Instance.GalaxyEnterTriggerDataList);
    }

    public void CallStoryDataForPortalActivate()
    {
        CallStoryData(StoryDialogDataManager.Instance.GalaxyPortalActivateTriggerDataList);
    }

    public void CallStoryDataForPortalDiscovery()
    {
        CallStoryData(StoryDialogDataManager.Instance.GalaxyPortalDiscoverTriggerDataList);
    }

    #endregion
}
