/*
 * Drives one player's ship-picking panel. It shows the chosen ship's text, player-specific sprite,
 * active ability, default weapon and attribute bars, cycles through the account's unlocked ship
 * IDs and refuses a ship another active player holds. Initialize saves and clears the player's
 * ship ID so that ship is free while picking, then refreshes every panel through the runtime
 * manager. Confirming the saved ship just restores it and closes. Confirming a different ship
 * rebuilds the player entity and carries the owned weapon parts over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShipPickingSingleShipManager : AbstractPerPlayerUI 
{
    [Header("Ship Data")]
    public Text TextShipName;
    public Text TextShipDescription;
    public Image ImageShipSprite;

    [Header("Active Ability")]
    public Text TextActiveAbilityName;
    public Text TextActiveAbilityDescription;
    public Image ImageActiveAbilityIcon;

    [Header("Default Weapon")]
    public Text TextDefaultWeaponName;
    public Text TextDefaultWeaponDescription;
    public Image ImageDefaultWeaponIcon;
	    
	[Header("Display Attributes")]
	public UIShipPickingAttributeDisplay AttributeDisplayDamage;
	public UIShipPickingAttributeDisplay AttributeDisplaySurvivability;
	public UIShipPickingAttributeDisplay AttributeDisplaySpeed;

	[Header("Control")]
    public int CurrentShipDataIndex;
    public PlayerEntityData CurrentShipData;

    public GameObject TakenGameObject;

    private int _totalShipCount
    {
        get
        {
            return AccountReferenceManager.Instance.GlobalProgressionManager.Data.UnlockedShipIDs.Count;
        }
    }

	/// <summary>
	/// Ship ID the player held when the panel opened. ConfirmSelection restores it when the same
	/// ship is picked, and otherwise uses it to build the new loadout.
	/// </summary>
	private String _oldShipDataID;
	/// <summary>
	/// Cached by CheckTaken, and ConfirmSelection refuses to confirm while it is true.
	/// </summary>
	private bool _isTaken;
    public override void Initialize(PlayerData playerData)
    {
        base.Initialize(playerData);
        List<string> shipList = AccountReferenceManager.Instance.GlobalProgressionManager.Data.UnlockedShipIDs;
        Int32 count = shipList.Count;

        string shipId = PlayerReferenceManager.Instance.GetPlayer(Data.PlayerID).SessionData.PlayerShipDataID;
        // Starts on the player's current ship. Otherwise it tries the index equal to the player
        // ID, then the first ship no active player holds. Example: player 1 with three ships tries
        // index 1; if every ship is held, FindIndex gives -1, which is clamped to 0 below.
        Int32 index = shipList.IndexOf(shipId);
        if (index < 0 || index >= count)
        {
            index = Data.PlayerID;
            if (index >= count || CheckTaken(shipList[index])) index = shipList.FindIndex(st => !CheckTaken(st));
        }
        index = Mathf.Max(0, index);
        CurrentShipDataIndex = index;

        
        // The ID is saved before clearing, so the player's own ship is not reported as taken while
        // they re-pick.
        _oldShipDataID = playerData.SessionData.PlayerShipDataID;
        playerData.SessionData.PlayerShipDataID = null;
        UIShipPickingRuntimeManager.Instance.NotifySelectionOccured();

        SetShipData(ShipDataManager.Instance.GetShipByID(shipList[index]), Data.PlayerID); 
    }

	public void NotifySelected()
    {
        this.CheckTaken();
    }

    private bool CheckTaken()
	{
        if ((CurrentShipData) == null)
        {
            this._isTaken = false;
        }
        else
        {
            this._isTaken = this.CheckTaken(CurrentShipData.ID);
        }
        this.AcceptDisplay.gameObject.SetActive(!this._isTaken);
        this.TakenGameObject.SetActive(this._isTaken);
        return this._isTaken;
    }

    /// <summary>
    /// Returns true when any active player's session holds this ship ID.
    /// </summary>
    private bool CheckTaken(string shipId)
    {
        bool taken = false;

        PlayerReferenceManager.Instance.ForeachActivePlayer(pd => {
            if (pd.SessionData.PlayerShipDataID == shipId) taken = true;
        }
        );

        return taken;
    }

    private void SetShipData(PlayerEntityData shipData, int playerIndex)
    {   
        this.CurrentShipData = shipData;

        this.TextShipName.text = shipData.DisplayName;
        this.TextShipDescription.text = shipData.DisplayDescription;
        // The player ID selects the sprite variant, so each ship needs more variants than the
        // highest player ID.
        this.ImageShipSprite.sprite = shipData.Variants[playerIndex].Sprite;

        AbstractActiveAbility activeAbility = ActiveAbilityDataManager.Instance.GetByID(shipData.ActiveAbilityID);
        // A missing ability or weapon only logs an error and leaves the previous entry's texts and
        // icons showing.
        if (activeAbility != null)
        {
            this.TextActiveAbilityName.text = activeAbility.DisplayName;
            this.TextActiveAbilityDescription.text = activeAbility.DisplayDescription;
            this.ImageActiveAbilityIcon.sprite = activeAbility.Icon;
        }
        else
        {
            Debug.LogError(shipData.ActiveAbilityID + " active ability ID not found");
        }

        WeaponDefinition defaultWeapon = WeaponComponentManager.Instance.GetDefinitionByID(shipData.DefaultWeaponDefinitionID);
        if (defaultWeapon != null)
        {
            this.TextDefaultWeaponName.text = defaultWeapon.DisplayName;
            this.TextDefaultWeaponDescription.text = defaultWeapon.DisplayDescription;
            this.ImageDefaultWeaponIcon.sprite = defaultWeapon.DisplayIconSprite;
        }
        else
        {
            Debug.LogError(shipData.DefaultWeaponDefinitionID + " weapon prefab ID not found");
        }

		AttributeDisplayDamage.SetText();
		AttributeDisplayDamage.SetValue(shipData.ShipDisplayDamage);	

		AttributeDisplaySpeed.SetText();
		AttributeDisplaySpeed.SetValue(shipData.ShipDisplaySpeed);

		AttributeDisplaySurvivability.SetText();
		AttributeDisplaySurvivability.SetValue(shipData.ShipDisplaySurvivability);

         this.CheckTaken();
    }

    public override void PreviousSelection()
    {
        // Adds the count before the modulo so stepping back from 0 wraps: with three ships, index
        // 0 becomes 2.
        CurrentShipDataIndex = (CurrentShipDataIndex - 1 + _totalShipCount) % _totalShipCount;
        CurrentShipData = ShipDataManager.Instance.GetShipByID(
            AccountReferenceManager.Instance.GlobalProgressionManager.Data.UnlockedShipIDs[CurrentShipDataIndex]);
            SetShipData(CurrentShipData, Data.PlayerID);
        OnSelectionChange.Invoke(this);
    }

    public override void NextSelection()
    {
        CurrentShipDataIndex = (CurrentShipDataIndex + 1) % _totalShipCount;
        CurrentShipData = ShipDataManager.Instance.GetShipByID(
            AccountReferenceManager.Instance.GlobalProgressionManager.Data.UnlockedShipIDs[CurrentShipDataIndex]);
        SetShipData(CurrentShipData, Data.PlayerID);
        OnSelectionChange.Invoke(this);
    }

    public override void ConfirmSelection()
    {
        if (_isTaken) return;
		
        PlayerData playerData = PlayerReferenceManager.Instance.GetPlayer(Data.PlayerID);

        // For an unchanged pick, this restores the saved ID, reports acceptance with false and
        // closes, skipping the respawn.
        if (_oldShipDataID == CurrentShipData.ID)
        {
			playerData.SessionData.PlayerShipDataID = _oldShipDataID;

            OnAccept.Invoke(this, false);
			Close ();

			UIShipPickingRuntimeManager.Instance.NotifySelectionOccured();
			return;
		}

		Vector3 initialPosition = playerData.SessionData.Interface.Position;

		PlayerEntityData oldShipData = ShipDataManager.Instance.GetShipByID(_oldShipDataID);
		// Collects the IDs of equipped parts whose ownership is not free. They are read before the
		// loadout is reset and the entity destroyed, so they can be added to the respawned ship
		// afterwards.
		List<string> playerPartIDs = new List<string>();

		PlayerWeaponComponentManager playerWeaponEquipment = this.Data.SessionData.Interface.PlayerWeaponComponentManager;

		if (!playerWeaponEquipment.WeaponDefinitionSlot.WeaponDefinitionInstance.OwnershipData.IsFree)
		{
			playerPartIDs.Add (playerWeaponEquipment.WeaponDefinitionSlot.WeaponDefinitionInstance.Definition.ID);
		}

		for (int i = 0; i < playerWeaponEquipment.WeaponComponentSlots.Count; i++)
		{
			WeaponComponentSlot weaponComponentSlot = playerWeaponEquipment.WeaponComponentSlots [i];
			if (weaponComponentSlot.HasReference && !weaponComponentSlot.WeaponComponentInstance.OwnershipData.IsFree)
			{
				playerPartIDs.Add (weaponComponentSlot.WeaponComponentInstance.Component.ID);
			}
		}		

		LobbyArmoryManager.Instance.ResetPlayerLoadout (this.Data.SessionData.Interface);
        PlayerReferenceManager.Instance.DestroyPlayerEntity(Data.PlayerID, DestroyPlayerEntityReasonType.LobbyPicking);
        
		// Order matters: reset and destroy, apply the new ship's loadout, record the ship ID and
		// sprite variant, then spawn at the old position.
		LobbyArmoryManager.Instance.SetPlayerLoadout (this.Data.PlayerID, oldShipData, this.CurrentShipData);
        playerData.SessionData.PlayerShipDataID = this.CurrentShipData.ID;
        playerData.SessionData.PlayerShipSpriteIndex = Data.PlayerID;
        PlayerReferenceManager.Instance.SpawnPlayerEntity(Data.PlayerID, initialPosition);

		// The interface is read again after the spawn, and each saved part is looked up by ID and
		// added back.
		for (int i = 0; i < playerPartIDs.Count; i++)
		{
			BaseWeaponPart weaponPart = WeaponComponentManager.Instance.GetByID (playerPartIDs [i]);
			LobbyArmoryManager.Instance.AddWeaponPart(this.Data.SessionData.Interface, weaponPart);

		}

        OnAccept.Invoke(this, true);
        this.gameObject.SetActive(false);
        playerData.SessionData.UIManager.SetUIActive(true);

        UIShipPickingRuntimeManager.Instance.NotifySelectionOccured();
    }

    /// <summary>
    /// Hides the panel and gives the player back input and their other UI, undoing what the
    /// activator disabled.
    /// </summary>
    public override void Close()
    {
        this.gameObject.SetActive(false);
		PlayerReferenceManager.Instance.GetPlayer(this.Data.PlayerID).SessionData.Interface.InputController.CanAcceptInput = true;
        PlayerReferenceManager.Instance.GetPlayer(this.Data.PlayerID).SessionData.UIManager.SetUIActive(true);
    }

    /// <summary>
    /// Only raises OnCancel, without hiding the panel or touching session data.
    /// </summary>
    public override void CancelSelection()
    {
        this.OnCancel.Invoke(this);
    }


}
