/*
 * Builds a developer panel that spawns weapon pickups near the reference point. Setup reads the
 * weapon component manager's groups, skips groups whose ID contains an excluded substring, and
 * sorts the remaining parts into components and definitions. It then creates a titled list of
 * buttons for each kind, where each button spawns one pickup. The two spawn-all buttons rebuild
 * their ID lists from the groups, keep only IDs the manager resolves as the matching kind, and lay
 * the pickups out on a square grid scaled by SpawnWeaponItemOffset. Update spawns the weapon ID of
 * each custom shortcut whose key is pressed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Utilities;
using UnityEngine.UI;

public class DeveloperPanelWeaponComponents : DeveloperPanel
{
	[Header("Weapon Spawning Properties")]
	public RectTransform WeaponButtonParent;
	public Button SpawnAllWeaponDefinitionsButton;
	public Button SpawnAllWeaponComponentsButton;
	public Button OptionPrefabButton;
	public GameObject TitlePrefab;
   
	[Header("Spawn Target")]
	public Vector3 SpawnWeaponItemOffset = new Vector3(5f, 0f, 0f);
   
	public bool TryGettingTransformTarget = true;
	
	/// <summary>
	/// Set on Activate and, when TryGettingTransformTarget is on, before each single spawn.
	/// </summary>
	public Transform SpawnReferenceTransform;
	public Vector3 SpawnReferenceOffset
	{
		get
		{
			return SpawnReferenceTransform == null ? Vector3.zero : SpawnReferenceTransform.position;
		}
	}
	
	/// <summary>
	/// string.Contains is case-sensitive, so "Enemy" does not match a group ID that contains
	/// "enemy".
	/// </summary>
	public List<string> ExcludedWeaponPartGroupIDSubstrings = new List<string>()
	{
		"Enemy"
	};
	
	[Header("Custom Shortcuts")]
	public DeveloperPanelWeaponComponents.CustomWeaponShortcut[] CustomShortcuts;
	
	/// <summary>
	/// Checks every shortcut each frame, so two shortcuts on the same key both spawn.
	/// </summary>
	private void Update()
	{
		if(CustomShortcuts != null)
		{
			for(int i = 0; i < CustomShortcuts.Length; i++)
			{
				if(Input.GetKeyDown(CustomShortcuts[i].Key))
				{
					SpawnWeaponPartListener(CustomShortcuts[i].ID);
				}
			}
		}
	}
	
	/// <summary>
	/// Pairs a key with the weapon ID it spawns; serializable so the array can be edited in the
	/// inspector.
	/// </summary>
	[Serializable]
	public struct CustomWeaponShortcut
	{
		public KeyCode Key;
		public WeaponId ID;
	}
	
	public override void Activate()
	{
		base.Activate();
		
		SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
	}
	
	public override void SetupOnce(DeveloperOptions options, int panelIndex)
	{
		base.SetupOnce(options, panelIndex);
		SetupWeaponParts();
	}
	
	private void CreateTitle(string titleText)
	{
		GameObject titleObj = Instantiate(TitlePrefab);
		
		RectTransform rect = titleObj.GetComponent<RectTransform>();
		rect.SetParent(WeaponButtonParent);
		rect.localScale = Vector3.one;
		
		Text text = titleObj.GetComponentInChildren<Text>();
		text.text = titleText;
	}
	
	private void CreateButton(string textValue, UnityEngine.Events.UnityAction click)
	{
		Button newOption = Instantiate(OptionPrefabButton);
		
		RectTransform rect = newOption.GetComponent<RectTransform>();
		rect.SetParent(WeaponButtonParent);
		rect.localScale = Vector3.one;
		
		Button button = newOption.GetComponent<Button>();
		
		Text text = button.GetComponentInChildren<Text>();
		text.text = textValue;
		
		button.onClick.AddListener(click);
	}
	
	/// <summary>
	/// Parts that are WeaponComponent instances are listed as components, and every other part is
	/// listed as a definition. The definitions section is created before the components section.
	/// </summary>
	private void SetupWeaponParts()
	{
		List<string> definitions = new List<string>();
		List<string> components = new List<string>();
		
		for(int i = 0; i < WeaponComponentManager.Instance.Groups.Count; i++)
		{
			WeaponPartGroup group = WeaponComponentManager.Instance.Groups[i];
			bool add = true;
			for(int j = 0; j < ExcludedWeaponPartGroupIDSubstrings.Count; j++)
			{
				if(group.ID.Contains(ExcludedWeaponPartGroupIDSubstrings[j]))
				{
					add = false;
					break;
				}
			}
			
			if(!add)
			{
				continue;
			}
			
			for(int j = 0; j < group.Parts.Count; j++)
			{
				if(group.Parts[j] is WeaponComponent)
				{
					components.Add(group.Parts[j].ID);
				}
				else
				{
					definitions.Add(group.Parts[j].ID);
				}
			}
		}
		
		CreateTitle("Weapon Definitions");
		for(int i = 0; i < definitions.Count; i++)
		{
			string weaponID = definitions[i];
			// weaponID is declared inside the loop, so each button captures its own ID.
			CreateButton(weaponID, () => { SpawnWeaponPartListener(weaponID); });
		}
		
		SpawnAllWeaponDefinitionsButton.onClick.AddListener(SpawnAllWeaponDefinitions);
		
		CreateTitle("Weapon Components");
		for(int i = 0; i < components.Count; i++)
		{
			string weaponID = components[i];
			CreateButton(weaponID, () => { SpawnWeaponPartListener(weaponID); });
		}
		
		SpawnAllWeaponComponentsButton.onClick.AddListener(SpawnAllWeaponComponents);
	}
	
	private void SpawnAllWeaponDefinitions()
	{
		List<string> definitions = new List<string>();
		
		for(int i = 0; i < WeaponComponentManager.Instance.Groups.Count; i++)
		{
			WeaponPartGroup group = WeaponComponentManager.Instance.Groups[i];
			bool add = true;
			for(int j = 0; j < ExcludedWeaponPartGroupIDSubstrings.Count; j++)
			{
				if(group.ID.Contains(ExcludedWeaponPartGroupIDSubstrings[j]))
				{
					add = false;
					break;
				}
			}
			
			if(!add)
			{
				continue;
			}
			
			// Uses the group's GetIDs rather than its Parts list, then the loop below drops IDs
			// that are not definitions.
			definitions.AddRange(group.GetIDs());
		}
		
		// Walks backwards so that RemoveAt does not shift entries the loop has yet to check.
		for(int i = definitions.Count - 1; i >= 0; i--)
		{
			if(WeaponComponentManager.Instance.GetDefinitionByID(definitions[i]) == null)
			{
				definitions.RemoveAt(i);
			}
		}
		
		int numWeapons = definitions.Count;
		// With 10 IDs there are 4 columns; entry 5 gets x=2 and y=2, so its offset is (2*offX,
		// 2*offY, offZ). With the default offset (5,0,0) the y term is zero, so every row lands at
		// the same height.
		int squareRootNumWeapons = Mathf.CeilToInt(Mathf.Sqrt(numWeapons));
		int x, y;
		
		int i2 = 0;
		for(int i = 0; i < definitions.Count; i++)
		{
			string weaponID = definitions[i];
			
			x = (i2 % squareRootNumWeapons) + 1;
			y = (i2 / squareRootNumWeapons) + 1;
			
			Vector3 newOffset = SpawnWeaponItemOffset;
			float offX = newOffset.x;
			float offY = newOffset.y;
			newOffset.x = offX * x;
			newOffset.y = offY * y;
			
			// Uses the reference transform as last stored; this method does not look the player up
			// again.
			SpawnWeaponPartListener(weaponID, SpawnReferenceOffset + newOffset);
			
			i2++;
		}
	}
	
	private void SpawnAllWeaponComponents()
	{
		List<string> definitions = new List<string>();
		
		for(int i = 0; i < WeaponComponentManager.Instance.Groups.Count; i++)
		{
			WeaponPartGroup group = WeaponComponentManager.Instance.Groups[i];
			bool add = true;
			for(int j = 0; j < ExcludedWeaponPartGroupIDSubstrings.Count; j++)
			{
				if(group.ID.Contains(ExcludedWeaponPartGroupIDSubstrings[j]))
				{
					add = false;
					break;
				}
			}
			
			if(!add)
			{
				continue;
			}
			
			definitions.AddRange(group.GetIDs());
		}
		
		for(int i = definitions.Count - 1; i >= 0; i--)
		{
			// Keeps only IDs the manager resolves as components; otherwise the same layout as the
			// definitions grid.
			if(WeaponComponentManager.Instance.GetComponentByID(definitions[i]) == null)
			{
				definitions.RemoveAt(i);
			}
		}
		
		int numWeapons = definitions.Count;
		int squareRootNumWeapons = Mathf.CeilToInt(Mathf.Sqrt(numWeapons));
		int x, y;
		
		int i2 = 0;
		for(int i = 0; i < definitions.Count; i++)
		{
			string weaponID = definitions[i];
			
			x = (i2 % squareRootNumWeapons) + 1;
			y = (i2 / squareRootNumWeapons) + 1;
			
			Vector3 newOffset = SpawnWeaponItemOffset;
			float offX = newOffset.x;
			float offY = newOffset.y;
			newOffset.x = offX * x;
			newOffset.y = offY * y;
			
			SpawnWeaponPartListener(weaponID, SpawnReferenceOffset + newOffset);
			
			i2++;
		}
	}
	
	private void SpawnWeaponPartListener(string weaponID)
	{
		if(TryGettingTransformTarget)
		{
			SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
		}
		
		// Spawns at the reference position plus the single-spawn offset, e.g. the player at
		// (0,3,0) gives (5,3,0).
		SpawnWeaponPartListener(weaponID, SpawnReferenceOffset + SpawnWeaponItemOffset);
	}
	
	private void SpawnWeaponPartListener(string weaponID, Vector3 position)
	{
		WeaponComponentManager.Instance.SpawnPickup(weaponID, position, true);
	}
}
