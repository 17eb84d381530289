/*
 * Drives the lobby display of one weapon part through three states (unavailable, in research,
 * available) based on the account's progression data for WeaponPartID. Setup runs once from Start.
 * It fills the header texts and icons from the part's definition, then calls CheckChangeState.
 * CheckChangeState reads the progress data and picks a state. On a change it switches the
 * per-state object lists and wires the matching purchase interaction. Refresh repeats that check,
 * then updates cost, research text and slider for the current state. A single cost-interact
 * instance is shared by both purchase interactions, created by whichever state is set up first.
 */
using System;
using System.Collections.Generic;
using DallaTec;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class LobbyItemStateMachine : MonoBehaviour
{
	public enum LobbyItemState
	{
		Unavailable,
		InResearch,
		Available
	}

	/// <summary>
	/// The inspector value is the starting state. CheckChangeState acts only when its computed
	/// state differs from this, so if they match at setup, no state objects are toggled and no
	/// purchase interaction is wired.
	/// </summary>
	[SerializeField]
	private LobbyItemState _currentState;

	[Header("Weapon info:")]
	[IDString("WeaponComponentManager")]
	public string WeaponPartID;

	[Header("Unavailable - optional")]
	public SpriteRenderer UnavailableIconSpriteRenderer;

	public PurchaseableInteractionBehaviour ResearchPurchaseableInteraction;

	public Slider ResearchSlider;

	/// <summary>
	/// Cached by SetupResearchState and read by Refresh for the research counter and slider.
	/// </summary>
	private GlobalProgressionManager.WeaponPartProgressData _progressionData;

	[Header("Unavailable state")]
	public List<GameObject> UnavailableGameObjects = new List<GameObject>();

	[Header("Research state")]
	public List<GameObject> ResearchGameObjects = new List<GameObject>();

	public List<TextMeshProUGUI> ResearchTextList = new List<TextMeshProUGUI>();

	[Header("Accent objects")]
	public GameObject FirstAvailablePingObject;

	[Header("Available state")]
	public List<GameObject> AvailableGameObjects = new List<GameObject>();

	public PurchaseableInteractionBehaviour AvailablePurchaseableInteraction;

	[Header("All States")]
	public string ResearchStateActionName = "research";

	public string AvailableStateActionName = "purchase";

	[Header("UI")]
	public PurchaseableObjectHeaderInfo[] HeaderInfoReference;

	public Transform HeaderPrefabParent;

	public bool UseCostInteract;

	public Transform CostInteractPrefabParent;

	private PurchaseableObjectCostInteractInfo _costInteractInfo;

	public SpriteRenderer IconSpriteRenderer;

	[Header("Events")]
	public UnityEvent OnFullyResearchedToAvailable = new UnityEvent();

	[FormerlySerializedAs("InteractionGroup")]
	public InteractionDisplayGroup DescriptionInteractionGroup;

	/// <summary>
	/// Last cost handed to a purchase interaction; -1 when the available state finds no price
	/// descriptor.
	/// </summary>
	private int _cost;

	private bool _headerInitialised;

	private bool _didSetup;

	/// <summary>
	/// Set by RefreshOnResearched and cleared by the next state change, so
	/// OnFullyResearchedToAvailable fires only when that refresh is what moved the item to
	/// Available.
	/// </summary>
	private bool _isRefreshOnResearched;

	public LobbyItemState CurrentState
	{
		get
		{
			return _currentState;
		}
		set
		{
			// The old state is kept so ChangeState can hide its objects before showing the new
			// ones.
			LobbyItemState currentState = _currentState;
			_currentState = value;
			ChangeState(currentState, _currentState);
		}
	}

	private void Start()
	{
		Setup();
	}

	public virtual void Setup()
	{
		if (!_didSetup)
		{
			// Part definition supplying the display name, description and icon used below.
			BaseWeaponPart byID = WeaponComponentManager.Instance.GetByID(WeaponPartID);
			base.gameObject.name += " (" + WeaponPartID + ")";
			_didSetup = true;
			if (!_headerInitialised)
			{
				_headerInitialised = true;
				for (int i = 0; i < HeaderInfoReference.Length; i++)
				{
					PurchaseableObjectHeaderInfo purchaseableObjectHeaderInfo = HeaderInfoReference[i];
					// Null text fields are skipped, so a header may show only a name or only a
					// description.
					if (purchaseableObjectHeaderInfo.NameText != null)
					{
						purchaseableObjectHeaderInfo.NameText.text = byID.DisplayName;
					}
					if (purchaseableObjectHeaderInfo.DescriptionText != null)
					{
						purchaseableObjectHeaderInfo.DescriptionText.text = byID.DisplayDescription;
					}
				}
			}
			DescriptionInteractionGroup.Refresh();
			if (UnavailableIconSpriteRenderer != null)
			{
				UnavailableIconSpriteRenderer.sprite = byID.DisplayIconSprite;
			}
			IconSpriteRenderer.sprite = byID.DisplayIconSprite;
			// Runs last so header and icons are filled before the state objects become visible.
			CheckChangeState();
		}
	}

	public void RefreshOnResearched()
	{
		// The flag must be set before Refresh, because the CheckChangeState inside Refresh
		// consumes it.
		_isRefreshOnResearched = true;
		Refresh();
	}

	public void Refresh()
	{
		if (!_didSetup)
		{
			UnityEngine.Debug.LogWarning("Calling refresh on item before setup!");
			return;
		}
		// Re-evaluated first so the switch sees the current state; Unavailable has no case and
		// refreshes nothing.
		CheckChangeState();
		switch (CurrentState)
		{
		case LobbyItemState.Available:
			AvailablePurchaseableInteraction.Refresh();
			AvailablePurchaseableInteraction.RefreshForCost();
			if (_costInteractInfo != null)
			{
				(_costInteractInfo.InteractionDisplay as InteractionHintDisplay).ActionName = AvailableStateActionName;
			}
			break;
		case LobbyItemState.InResearch:
			ResearchPurchaseableInteraction.Refresh();
			ResearchPurchaseableInteraction.RefreshForCost();
			// Shown as points over required, e.g. 3 of 10 gives "3/10".
			RefreshResearchTexts(_progressionData.ResearchPoints + "/" + _progressionData.ResearchPointsRequired);
			ResearchSlider.value = _progressionData.ResearchProgress;
			if (_costInteractInfo != null)
			{
				(_costInteractInfo.InteractionDisplay as InteractionHintDisplay).ActionName = ResearchStateActionName;
			}
			break;
		}
	}

	private void RefreshResearchTexts(string text)
	{
		for (int i = 0; i < ResearchTextList.Count; i++)
		{
			ResearchTextList[i].text = text;
		}
	}

	private void PingDisplayFirstFocusedListener()
	{
		// One-shot listener: it unsubscribes itself, so the ping is hidden on the first focus
		// only.
		DescriptionInteractionGroup.OnFocusedEvent.RemoveListener(PingDisplayFirstFocusedListener);
		if (FirstAvailablePingObject != null && FirstAvailablePingObject.activeSelf)
		{
			FirstAvailablePingObject.SetActive(false);
		}
	}

	public void CheckChangeState()
	{
		// Researched gives Available, otherwise any research points give InResearch, and zero
		// points stay Unavailable.
		LobbyItemState lobbyItemState = LobbyItemState.Unavailable;
		GlobalProgressionManager.WeaponPartProgressData weaponPartProgressData = AccountReferenceManager.Instance.GlobalProgressionManager.Data.WeaponProgressionData[WeaponPartID];
		if (weaponPartProgressData.IsResearched)
		{
			lobbyItemState = LobbyItemState.Available;
			// SeenActive is stored in the progress data, so the ping and its focus listener are
			// added only the first time the part is seen researched.
			if (!weaponPartProgressData.SeenActive)
			{
				weaponPartProgressData.SeenActive = true;
				if (FirstAvailablePingObject != null)
				{
					DescriptionInteractionGroup.OnFocusedEvent.AddListener(PingDisplayFirstFocusedListener);
					FirstAvailablePingObject.SetActive(true);
				}
			}
		}
		else if (weaponPartProgressData.ResearchPoints > 0)
		{
			lobbyItemState = LobbyItemState.InResearch;
		}
		// Setup of a state's interaction happens only on an actual change, not on every check.
		if (CurrentState != lobbyItemState)
		{
			CurrentState = lobbyItemState;
			// If the refresh causes no state change, the flag stays set for a later change.
			if (_isRefreshOnResearched)
			{
				_isRefreshOnResearched = false;
				if (_currentState == LobbyItemState.Available)
				{
					OnFullyResearchedToAvailable.Invoke();
				}
			}
			if (_currentState == LobbyItemState.Available)
			{
				SetupAvailableState();
				AvailablePurchaseableInteraction.RefreshForCost();
				AvailablePurchaseableInteraction.Refresh();
				if (_costInteractInfo != null)
				{
					(_costInteractInfo.InteractionDisplay as InteractionHintDisplay).ActionName = AvailableStateActionName;
				}
			}
			else if (_currentState == LobbyItemState.InResearch)
			{
				SetupResearchState();
				ResearchPurchaseableInteraction.Refresh();
				ResearchPurchaseableInteraction.RefreshForCost();
				if (_costInteractInfo != null)
				{
					(_costInteractInfo.InteractionDisplay as InteractionHintDisplay).ActionName = ResearchStateActionName;
				}
			}
		}
	}

	private void SetupResearchState()
	{
		if (_costInteractInfo == null)
		{
			// Created lazily and reused by the other state; its local scale is reset to the
			// prefab's own after parenting.
			_costInteractInfo = UnityEngine.Object.Instantiate(GameplayShopDataManager.Instance.CostInteractPrefab, CostInteractPrefabParent.position, Quaternion.identity, CostInteractPrefabParent).GetComponent<PurchaseableObjectCostInteractInfo>();
			_costInteractInfo.transform.localScale = GameplayShopDataManager.Instance.CostInteractPrefab.transform.localScale;
		}
		ResearchPurchaseableInteraction.AddToBaseList(_costInteractInfo.InteractionDisplay);
		ResearchPurchaseableInteraction.CostText = _costInteractInfo.CostText;
		_progressionData = AccountReferenceManager.Instance.GlobalProgressionManager.Data.WeaponProgressionData[WeaponPartID];
		RefreshResearchTexts(_progressionData.ResearchPoints + "/" + _progressionData.ResearchPointsRequired);
		ResearchSlider.value = _progressionData.ResearchProgress;
		ResearchPurchaseableInteraction.IgnorePurchaseable.Add(DescriptionInteractionGroup);
		// Each successful research purchase adds one research point to this part.
		ResearchPurchaseableInteraction.Events.OnPurchaseSuccess.AddListener(delegate
		{
			AccountReferenceManager.Instance.GlobalProgressionManager.AddResearchPointsToWeaponPart(WeaponPartID, 1);
		});
		// Research is paid with the part's component exchange price, not its lobby price.
		_cost = PriceDataManager.GetWeaponPriceDescriptorFor(WeaponPartID).ComponentExchangePrice;
		ResearchPurchaseableInteraction.Cost = _cost;
		ResearchPurchaseableInteraction.RefreshForCost();
		ResearchPurchaseableInteraction.Refresh();
	}

	/// <summary>
	/// Mirrors SetupResearchState, but the cost is computed per player and a purchase adds the part
	/// to the buying player's armory.
	/// </summary>
	private void SetupAvailableState()
	{
		if (_costInteractInfo == null)
		{
			_costInteractInfo = UnityEngine.Object.Instantiate(GameplayShopDataManager.Instance.CostInteractPrefab, CostInteractPrefabParent.position, Quaternion.identity, CostInteractPrefabParent).GetComponent<PurchaseableObjectCostInteractInfo>();
			_costInteractInfo.transform.localScale = GameplayShopDataManager.Instance.CostInteractPrefab.transform.localScale;
		}
		AvailablePurchaseableInteraction.AddToBaseList(_costInteractInfo.InteractionDisplay);
		AvailablePurchaseableInteraction.CostText = _costInteractInfo.CostText;
		AvailablePurchaseableInteraction.CostOverride = CostOverride;
		AvailablePurchaseableInteraction.Events.OnPurchaseSuccess.AddListener(delegate(GameObject go)
		{
			// The GameObject passed by the purchase event must carry a PlayerInterface to identify
			// the buyer.
			LobbyArmoryManager.Instance.AddWeaponPart(go.GetComponent<PlayerInterface>(), WeaponPartID);
		});
		AvailablePurchaseableInteraction.IgnorePurchaseable.Add(DescriptionInteractionGroup);
		PriceDataManager.WeaponPartPriceDescriptor weaponPriceDescriptorFor = PriceDataManager.GetWeaponPriceDescriptorFor(WeaponPartID);
		if (weaponPriceDescriptorFor == null)
		{
			UnityEngine.Debug.LogError("No price descriptor for item " + WeaponPartID, this);
		}
		// A missing descriptor is logged and leaves the base cost at -1.
		_cost = ((weaponPriceDescriptorFor != null) ? weaponPriceDescriptorFor.LobbyPurchasePrice : (-1));
		AvailablePurchaseableInteraction.Cost = _cost;
		AvailablePurchaseableInteraction.RefreshForCost();
		AvailablePurchaseableInteraction.Refresh();
	}

	/// <summary>
	/// Delegate given to the available interaction so each player can get their own price from the
	/// armory manager.
	/// </summary>
	private int CostOverride(PlayerInterface pi)
	{
		return LobbyArmoryManager.Instance.GetCostForPlayer(pi, WeaponPartID);
	}

	private List<GameObject> GetStateObjects(LobbyItemState state)
	{
		// Any state other than Unavailable or InResearch maps to the available list.
		switch (state)
		{
		case LobbyItemState.Unavailable:
			return UnavailableGameObjects;
		case LobbyItemState.InResearch:
			return ResearchGameObjects;
		default:
			return AvailableGameObjects;
		}
	}

	private void ChangeState(LobbyItemState oldState, LobbyItemState newState)
	{
		// Hide happens before show, so setting the same state again leaves its objects active.
		GetStateObjects(oldState).GameObjectSetActive(false);
		GetStateObjects(newState).GameObjectSetActive(true);
	}
}
