/*
 * Drives one player's pilot-picking panel. It shows the chosen pilot's details, cycles through the
 * account's unlocked pilot IDs and refuses a pilot that another active player holds. Initialize
 * clears the player's own pilot ID so it no longer counts as taken, then asks the runtime manager
 * to refresh every panel. Each refresh, and each change of the shown pilot, recomputes the taken
 * flag that swaps the accept display for the taken marker. Confirming stores the pilot ID and then
 * respawns or spawns the player's entity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIPilotPickingPerPlayer : AbstractPerPlayerUI
{
    [Header("Avatar Data")]
    public Text TextAvatarName;
    public Text TextAvatarSex;
    public Text TextAvatarDescription;
    public TMPro.TextMeshProUGUI TextStatBonuses;
    public Image ImageAvatarSprite;

    [Header("Control")]
    public int CurrentAvatarDataIndex;
    public PilotData CurrentAvatarData;

    /// <summary>
    /// InitialAvatarDataId holds the pilot shown when the panel opened, or null. ConfirmSelection
    /// compares against it to decide whether the entity must be respawned.
    /// </summary>
    [Header("Runtime")]
    public string InitialAvatarDataId = string.Empty;

    public GameObject TakenGameObject;

    private bool _isTaken;
    private int _totalAvatarDataCount
    {
        get
        {
            return AccountReferenceManager.Instance.GlobalProgressionManager.Data.UnlockedAvatarIDs.Count;
        }
    }

    public override void Initialize(PlayerData playerData)
    {
        base.Initialize(playerData);
        String playerAvatarId = PlayerReferenceManager.Instance.GetPlayer(Data.PlayerID).SessionData.PlayerAvatarDataID;
        List<string> avatarList = AccountReferenceManager.Instance.GlobalProgressionManager.Data.UnlockedAvatarIDs;
        Int32 count = avatarList.Count;

        CurrentAvatarDataIndex = avatarList.IndexOf(playerAvatarId);
        if (CurrentAvatarDataIndex < 0 || CurrentAvatarDataIndex >= count)
        {
            // If the player's current pilot is not in the list, the player's ID is tried as the
            // index. If that index is out of range or held, the first unheld pilot is taken.
            // Example: player 2 with five pilots tries index 2; if every pilot is held, FindIndex
            // returns -1, which the next line clamps to 0.
            CurrentAvatarDataIndex = Data.PlayerID;
            if (CurrentAvatarDataIndex >= count || CheckTaken(avatarList[CurrentAvatarDataIndex])) CurrentAvatarDataIndex = avatarList.FindIndex(st => !CheckTaken(st));
        }            
        CurrentAvatarDataIndex = Mathf.Max(0, CurrentAvatarDataIndex);        

        playerAvatarId = AccountReferenceManager.Instance.GlobalProgressionManager.Data.UnlockedAvatarIDs[CurrentAvatarDataIndex];
        PilotData avatarData = PilotDataManager.Instance.GetAvatarDataByID(playerAvatarId);

        // The ID is cleared before notifying, so other panels treat this pilot as free again while
        // the player re-picks.
        PlayerReferenceManager.Instance.GetPlayer(Data.PlayerID).SessionData.PlayerAvatarDataID = null;
        UIPilotPickingRuntimeManager.Instance.NotifySelectionOccured();
        SetAvatarData(avatarData);

        if (avatarData != null)
        {
            this.InitialAvatarDataId = avatarData.ID;
        }
        else
        {
            this.InitialAvatarDataId = null;
        }
    }

    public void NotifySelected()
    {
        this.CheckTaken();
    }

    /// <summary>
    /// Recomputes and caches the taken flag for the shown pilot, which is false when none is shown,
    /// and toggles the accept display and taken marker to match. ConfirmSelection relies on this
    /// cached flag.
    /// </summary>
    private bool CheckTaken()
    {
        if ((CurrentAvatarData) == null)
        {
            this._isTaken = false;
        }
        else
        {
            this._isTaken = this.CheckTaken(CurrentAvatarData.ID);
        }
        this.AcceptDisplay.gameObject.SetActive(!this._isTaken);
        this.TakenGameObject.SetActive(this._isTaken);
        return this._isTaken;
    }

    /// <summary>
    /// Returns true when any active player's session holds this pilot ID.
    /// </summary>
    private bool CheckTaken(string pilotID)
    {
        bool taken = false;

        PlayerReferenceManager.Instance.ForeachActivePlayer(pd => 
        {
            if (pd.SessionData.PlayerAvatarDataID == pilotID) taken = true;
        }
        );

        return taken;
    }

    private void SetAvatarData(PilotData avatarData)
    {
        this.CurrentAvatarData = avatarData;

        TextAvatarName.text = avatarData.Name;
        TextAvatarSex.text = avatarData.Gender.ToString();
        TextAvatarDescription.text = avatarData.Description;

        // Each bonus is coloured with the positive or negative effect colour, and the bonuses are
        // joined by newlines. Three bonuses give three lines with no trailing newline.
        StringBuilder statBonusStringBuilder = new StringBuilder(avatarData.StatBonuses.Count * 2);
        if (avatarData.StatBonuses.Count > 0)
        {
            for (int i = 0; i < avatarData.StatBonuses.Count; i++)
            {
                ItemStatBonusData iStat = avatarData.StatBonuses[i];
                bool isPositive = iStat.IsPositiveChange;
                Color color = isPositive ? UIShipPickingDataManager.Instance.StatPositiveEffectColor : UIShipPickingDataManager.Instance.StatNegativeEffectColor;
                String iStatString = iStat.ToString();
                iStatString = TMProBelvarenUtilities.WrapInColorTagsHex(iStatString, color);
                if(i > 0) statBonusStringBuilder.Append("\n");
                statBonusStringBuilder.Append(iStatString);
            }
        }
        TextStatBonuses.SetText(statBonusStringBuilder.ToString());

        ImageAvatarSprite.sprite = avatarData.Portrait;

        this.CheckTaken();
    }

    public override void PreviousSelection()
    {
        // Adding the count before the modulo keeps the index non-negative: with four pilots, index
        // 0 wraps to (0 - 1 + 4) % 4 = 3.
        CurrentAvatarDataIndex = (CurrentAvatarDataIndex - 1 + _totalAvatarDataCount) % _totalAvatarDataCount;
        SetAvatarData(PilotDataManager.Instance.GetAvatarDataByID(
            AccountReferenceManager.Instance.GlobalProgressionManager.Data.UnlockedAvatarIDs[CurrentAvatarDataIndex]));
        OnSelectionChange.Invoke(this);
    }

    public override void NextSelection()
    {
        CurrentAvatarDataIndex = (CurrentAvatarDataIndex + 1) % _totalAvatarDataCount;
        SetAvatarData(PilotDataManager.Instance.GetAvatarDataByID(
            AccountReferenceManager.Instance.GlobalProgressionManager.Data.UnlockedAvatarIDs[CurrentAvatarDataIndex]));
        OnSelectionChange.Invoke(this);
    }

    public override void ConfirmSelection()
    {
        if (_isTaken) return;

        PlayerData playerData = PlayerReferenceManager.Instance.GetPlayer(Data.PlayerID);
        // The ID is written before the comparison below, so hasPilotChanged compares the new pick
        // with the pilot shown on opening.
        playerData.SessionData.PlayerAvatarDataID = CurrentAvatarData.ID;

        bool hasPilotChanged = InitialAvatarDataId != playerData.SessionData.PlayerAvatarDataID;

        if (playerData.SessionData.Interface != null)
        {
            if (hasPilotChanged)
            {
                // An existing entity is destroyed and replaced by a fresh one at the same
                // position.
                Vector3 initialPosition = playerData.SessionData.Interface.Position;
            
                PlayerReferenceManager.Instance.DestroyPlayerEntity(Data.PlayerID, DestroyPlayerEntityReasonType.LobbyPicking);
                PlayerReferenceManager.Instance.SpawnPlayerEntity(Data.PlayerID, initialPosition);
            }
            else
            {
                Debug.LogWarning("The same pilot is chosen as entered");
                PlayerInterface interfaceS = playerData.SessionData.Interface;
                interfaceS.InputController.CanAcceptInput = true;
            }
        }
        else
        {
            // With no entity yet, the player spawns at a start position derived from the player ID
            // and the active player count.
            Vector3 initialPosition = PlayerPositionManager.Instance.GetInitialPositionForPlayer(playerData.PlayerID, PlayerReferenceManager.Instance.ActivePlayerCount);
            PlayerReferenceManager.Instance.SpawnPlayerEntity(Data.PlayerID, initialPosition);
        }       
        
        OnAccept.Invoke(this, true);
        this.gameObject.SetActive(false);

        // The player's other UI comes back only once a ship ID is also set.
        playerData.SessionData.UIManager.SetUIActive(playerData.SessionData.PlayerShipDataID != null);

        // Refreshes all panels so the confirmed pilot shows as taken to every other player.
        UIPilotPickingRuntimeManager.Instance.NotifySelectionOccured();
    }

    public override void CancelSelection()
    {
    }
}
