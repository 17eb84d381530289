/*
 * Builds a developer cheat panel from inspector-assigned buttons and data. Setup fills one shared
 * container with a spawn button for each entry in the assigned theme data, then wires the fixed
 * buttons that change key counts, credits, research progress, progression and game state. It then
 * appends a titled list of pilot unlock buttons and a titled list of ship unlock buttons. A spawn
 * click can refresh the reference transform from the first player, then places that entry's prefab
 * through the pool at the transform's position plus SpawnItemOffset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Utilities;
using UnityEngine.UI;

public class DeveloperPanelSharedPlayerGameplayProperties : DeveloperPanel
{
	[Header("Spawning Properties")]
	public RectTransform ItemButtonParent;
	public Button OptionPrefabButton;
	public GameObject TitlePrefab;
	
	[Space]
	public Button ResetKeysButton;
	public Button AddKeyButton;
	public Button AddMultipleKeysButton;
	public Button RemoveKeyButton;
	
	public Button AddCreditsButton;
	public Button RemoveCreditsButton;
	public Button TakeAllCreditsButton;
	public Button SaveCreditsPrefsButton;
	
	public Button UnlockAllWeaponPartsButton;
	public Button ResetAllWeaponPartsButton;
	public Button ResetProgressionButton;
	
	public Button WinButton;
	
	public Button AddRandomLogButton;
	public Button IncreaseDecryptionLevelButton;
	public Button DecreaseDecryptionLevelButton;
	
	[Header("CycleTesting")]
	public Button StartGameCycleTesterButton;
	public Button StopGameCycleTesterButton;
	
	/// <summary>
	/// Read when the button is clicked, so changing it in the inspector affects the next click.
	/// </summary>
	public int MultipleKeysToAdd = 100;
	
	public int CreditsToAdd = 100;
	public int CreditsToRemove = 100;
	/// <summary>
	/// Spawn buttons whose entry ID is in this list are moved to the end of the container when they
	/// are created, instead of taking their list position.
	/// </summary>
	public List<string> CreditsIDList = new List<string>()
	{
		"Credits_1",
		"Credits_10",
		"Credits_100",
		"Credits_1000",
		"Credits_10000"
	};
	
	public Text SpawnItemText;
	
	/// <summary>
	/// Index of the last clicked spawn entry; stays -1 until a spawn button is clicked.
	/// </summary>
	public int IndexToSpawn = -1;
	public Belvaren.Data.GameObjectTheme.GameObjectThemeData Data;
   
	[Header("Spawn Target")]
	public Vector3 SpawnItemOffset = new Vector3(5f, 0f, 0f);
	public bool TryGettingTransformTarget = true;
	[HideInInspector]
	public Transform SpawnReferenceTransform;
	/// <summary>
	/// Spawn origin in world space; with no reference transform it falls back to Vector3.zero, so
	/// spawns land at SpawnItemOffset itself.
	/// </summary>
	public Vector3 SpawnReferenceOffset
	{
		get
		{
			return SpawnReferenceTransform == null ? Vector3.zero : SpawnReferenceTransform.position;
		}
	}
   
	public override void Activate()
	{
		base.Activate();
		
		// Kept between clicks; SpawnReferenceOffset also copes with a null transform here.
		SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
	}
	
	public override void SetupOnce(DeveloperOptions options, int panelIndex)
	{
		base.SetupOnce(options, panelIndex);
		// SetupItems only adds buttons and listeners and never removes them, so calling it twice
		// would duplicate every button and run every action twice per click.
		SetupItems();
	}

	/// <summary>
	/// Every title and button goes into the same container in creation order, so the theme spawn
	/// buttons come first, then the pilot section, then the ship section.
	/// </summary>
	private void SetupItems()
	{
		if(Data != null)
		{
			for(int i = 0; i < Data.GameObjectIDPairList.Count; i++)
			{
				Button newOption = Instantiate(OptionPrefabButton);
				newOption.GetComponent<RectTransform>().SetParent(ItemButtonParent);
				
				RectTransform rect = newOption.GetComponent<RectTransform>();
				rect.SetParent(ItemButtonParent);
				
				// Entries in CreditsIDList go to the end as they are made; every other entry is
				// set to sibling index i, its position in the data list.
				if(CreditsIDList.Contains(Data.GameObjectIDPairList[i].ID))
				{
					rect.SetAsLastSibling();
				}
				else
				{
					rect.SetSiblingIndex(i);
				}
				
				rect.localScale = Vector3.one;
				
				Button button = newOption.GetComponent<Button>();
				
				Text text = button.GetComponentInChildren<Text>();
				text.text = Data.GameObjectIDPairList[i].ID;
				
				// A for-loop variable is shared across iterations, so this copy is what lets each
				// button keep its own index.
				int index = i;
				
				button.onClick.AddListener
				(
					() =>
					{
						IndexToSpawn = index;
						SpawnItemListener(IndexToSpawn);
					}
				);
			}
		}
		
		// These buttons write straight through the shared managers' properties; any limit on the
		// resulting values is up to those setters.
		AddKeyButton.onClick.AddListener(() => { PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount++; });
		AddMultipleKeysButton.onClick.AddListener(() => { PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount += MultipleKeysToAdd; });
		RemoveKeyButton.onClick.AddListener(() => { PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount--; });
		ResetKeysButton.onClick.AddListener(() => { PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount = 0; });
		
		AddCreditsButton.onClick.AddListener(() => { PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits += CreditsToAdd; });
		RemoveCreditsButton.onClick.AddListener(() => { PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits -= CreditsToRemove; });
		TakeAllCreditsButton.onClick.AddListener(() => { PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits = 0; });
		SaveCreditsPrefsButton.onClick.AddListener(() => { PlayerReferenceManager.Instance.SharedPlayerCreditsManager.Save(); });
		
		UnlockAllWeaponPartsButton.onClick.AddListener(() => { AccountReferenceManager.Instance.GlobalProgressionManager.UnlockAllResearchPoints(); });
		ResetAllWeaponPartsButton.onClick.AddListener(() => { AccountReferenceManager.Instance.GlobalProgressionManager.ResetAllResearchPoints(); });
		ResetProgressionButton.onClick.AddListener(() => { AccountReferenceManager.Instance.GlobalProgressionManager.ResetProgression(); });
		
		WinButton.onClick.AddListener(() => { GameLogic.Instance.ChangeState<GameStateWin>(); });
		
		StartGameCycleTesterButton.onClick.AddListener(StartGameCycleTesterListener);
		StopGameCycleTesterButton.onClick.AddListener(StopGameCycleTesterListener);
		
		//Cheat pilots
		CreateTitle("Unlocking Pilots");
		List<PilotData> pilots = PilotDataManager.Instance.Data;
		for(int i = 0; i < pilots.Count; i++)
		{
			PilotData pilot = pilots[i];
			// Local copy so each unlock button captures this pilot's ID.
			string pilotID = pilot.ID;
			
			CreateButton(pilot.ID + " " + pilot.Name, () => { AccountReferenceManager.Instance.GlobalProgressionManager.UnlockPilotID(pilotID); });
		}
		
		//Cheat ships
		CreateTitle("Unlocking Ships");
		List<PlayerEntityData> ships = ShipDataManager.Instance.ShipDataList;
		for(int i = 0; i < ships.Count; i++)
		{
			PlayerEntityData ship = ships[i];
			string shipID = ship.ID;
			
			// Label starts with a two-digit list position; ship index 3 gives "Ship03 " followed
			// by the ship ID.
			CreateButton("Ship" + i.ToString("00") + " " + ship.ID, () => { AccountReferenceManager.Instance.GlobalProgressionManager.UnlockShipID(shipID); });
		}
	}
	
	private void StopGameCycleTesterListener()
	{
		GameCycleTester.StopTesting();
	}
	
	private void StartGameCycleTesterListener()
	{
		GameCycleTester.StartTesting();
	}
	
	/// <summary>
	/// When TryGettingTransformTarget is set, the player is looked up again on each click so the
	/// spawn follows the player's current position. With the player at (10,2,0) and the default
	/// offset (5,0,0), the item spawns at (15,2,0).
	/// </summary>
	private void SpawnItemListener(int value)
	{
		if(TryGettingTransformTarget)
		{
			SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
		}
		
		SpawnItemListener(value, SpawnReferenceOffset + SpawnItemOffset);
	}
	
	private void SpawnItemListener(int value, Vector3 position)
	{
		// Indexes at or past the end of the list spawn nothing.
		if(Data != null && Data.GameObjectIDPairList.Count > value)
		{
			SpawnGameObject(Data.GameObjectIDPairList[value].GameObject, position);
		}
	}
	
	private void SpawnGameObject(GameObject obj, Vector3 pos)
	{
		// Entries with no prefab assigned are skipped.
		if(obj != null)
		{
			Pool.Instance.Spawn(obj.transform, pos, Quaternion.identity);
		}
	}
	
	/// <summary>
	/// Appends a header to the button container, so it appears above the buttons created after it.
	/// </summary>
	private void CreateTitle(string titleText)
	{
		GameObject titleObj = Instantiate(TitlePrefab);
		
		RectTransform rect = titleObj.GetComponent<RectTransform>();
		rect.SetParent(ItemButtonParent);
		rect.localScale = Vector3.one;
		
		Text text = titleObj.GetComponentInChildren<Text>();
		text.text = titleText;
	}
	
	/// <summary>
	/// Unlike the theme spawn buttons, these keep the position they are appended at, which is the
	/// end of the container.
	/// </summary>
	private void CreateButton(string textValue, UnityEngine.Events.UnityAction click)
	{
		Button newOption = Instantiate(OptionPrefabButton);
		
		RectTransform rect = newOption.GetComponent<RectTransform>();
		rect.SetParent(ItemButtonParent);
		rect.localScale = Vector3.one;
		
		Button button = newOption.GetComponent<Button>();
		
		Text text = button.GetComponentInChildren<Text>();
		text.text = textValue;
		
		button.onClick.AddListener(click);
	}
}
