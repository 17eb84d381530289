/*
 * Drives one minimap hex tile from a GalaxyHexCell. UpdateFromCell compares the cell with the
 * player's current cell and fires the player or non-player events only when that status changes.
 * It then toggles the marker objects and canvas sorting, shows the travel button only for an
 * arrival cell in another sector, colors the background, and sets the discovery and content icons.
 * Discovery and content visuals are read from DisplayData by casting the enum to an array index,
 * so each definition array must cover every enum value. OnRefreshBySelection uses the player
 * status cached by the last UpdateFromCell.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/**
 * This is the simple "atom" of the minimap UI - attached to each tile UI gameobject
 *      - handles display/logic for content / discovery states, event calls for player / arrival cell states, etc
 */
public class HexTileMinimapUIDisplay : MonoBehaviour
{
    /// <summary>
    /// Event groups raised by UpdateFromCell when the tile's player status changes, and by
    /// OnRefreshBySelection when the tile's selection changes.
    /// </summary>
    [System.Serializable]
    public class HexTileEvents
    {
        /// <summary>
        /// When true, both event paths do nothing for any tile whose IsArrivalCell is false.
        /// </summary>
        public bool UseEventsOnlyOnArrivalCell;
        public UnityEvent OnUpdateAsPlayerCell = new UnityEvent();
        public UnityEvent OnUpdateAsNonPlayerCell = new UnityEvent();
        public UnityEvent OnRefreshSelectedAsPlayerCell = new UnityEvent();
        public UnityEvent OnRefreshSelectedAsNonPlayerCell = new UnityEvent();
        public UnityEvent OnRefreshDeselectedAsPlayerCell = new UnityEvent();
        public UnityEvent OnRefreshDeselectedAsNonPlayerCell = new UnityEvent();
    }

    /// <summary>
    /// One visual variant tied to a discover state: entries whose DiscoverType matches the tile's
    /// state are shown and colored, and the rest are hidden.
    /// </summary>
    [System.Serializable]
    public class HexTileDiscoveredStateData
    {
        public HexTileDiscoverStateType DiscoverType;
        public List<GameObject> DisplayObjects = new List<GameObject>();
        public List<Image> ImagesToColor = new List<Image>();

        /// <summary>
        /// Several entries may share a DiscoverType, and all of them are shown together.
        /// </summary>
        public void UpdateByState(HexTileDiscoverStateType compareDiscoverType)
        {
            SetActive(compareDiscoverType == DiscoverType);
        }

        /// <summary>
        /// Entries whose state does not match keep whatever image colors they had before.
        /// </summary>
        public void UpdateByColor(HexTileDiscoverStateType compareDiscoverType, Color color)
        {
            if (compareDiscoverType == DiscoverType)
            {
                for (int i = 0; i < ImagesToColor.Count; i++)
                {
                    ImagesToColor[i].color = color;
                }
            }
        }

        public void SetActive(bool value)
        {
            for (int i = 0; i < DisplayObjects.Count; i++)
            {
                // Calls SetActive only on objects whose state actually changes.
                if (DisplayObjects[i].activeSelf != value)
                {
                    DisplayObjects[i].SetActive(value);
                }
            }
        }
    }

    public MinimapScreenDisplayData DisplayData;

    [Header("Content Type")]
    public Image ContentIconImage;

    [Header("Runtime")]
    public HexTileNavigationContentType ContentType;

    [Header("Discovery Type")]
    public Image DiscoveredIconImage;

    [Header("Runtime")]
    public HexTileDiscoverStateType DiscoverState;
    /// <summary>
    /// Makes the first SetDiscoverType call apply even when the new state equals the serialized
    /// DiscoverState.
    /// </summary>
    private bool _wasDiscoverStateSet = false;

    /// <summary>
    /// Player status from the last successful UpdateFromCell. It starts false, so a tile first
    /// updated as a non-player cell raises no event.
    /// </summary>
    private bool _wasPlayerCell = false;

    public List<HexTileDiscoveredStateData> DiscoverData = new List<HexTileDiscoveredStateData>();

    // provides controls on how to color button based on background color state
    public bool ColorButtonByContent = true;
    /// <summary>
    /// SetBackgroundColor reads indices 0 to 3 (normal, highlighted, pressed, disabled), so this
    /// needs at least four entries while ColorButtonByContent is true.
    /// </summary>
    public ColorShiftData[] ButtonColorShiftData = new ColorShiftData[0];

	[Header("Special content objects")]
	public List<GameObject> PlayerLocationGameObjects = new List<GameObject>();
	public List<GameObject> ArrivalPointGameObjects = new List<GameObject>();
	public List<Canvas> CanvasesInFrontOfPillar = new List<Canvas>(); // the background 'pillar' shoudl not appear in front of letters
	public int SortingOrderBelowPillar = 8, SortingOrderAbovePillar = 12;
	public bool IsArrivalCell = false;

	[Header("Per Galaxy Colored Images")]
	public List<UnityEngine.UI.Image> PerGalaxyColoredImages = new List<Image>();

    [Header("UI")]
    public Button VisitedButton;
    public AudioUIButtonClick VisitedButtonAudioUIClick;
	public MinimapArrivalPointPillar Pillar;
	
	[Header("Cell Runtime")]
	public Point2Int CellID;

	[Header("Debug")]
	public HexTileDiscoverStateType DummyDiscovered = HexTileDiscoverStateType.DiscoveredUnknown;
	public HexTileNavigationContentType DummyContentType;

	[Header("Events")]
	public HexTileEvents Events = new HexTileEvents();
	
	[ContextMenu("SetDummyContentType")]
	void SetDummyContentType() // for editor
	{
		SetContentType(true, DummyContentType, true);
	}

    /// <summary>
    /// Picks one of four events from the selection flag and the cached _wasPlayerCell, so the
    /// result reflects the last UpdateFromCell rather than the live player position.
    /// </summary>
    public void OnRefreshBySelection(bool selected)
    {
        if (Events.UseEventsOnlyOnArrivalCell && !IsArrivalCell)
        {
            return;
        }
		
        if (selected)
        {
            if (_wasPlayerCell)
            {
                Events.OnRefreshSelectedAsPlayerCell.Invoke();
            }
			else
            {
                Events.OnRefreshSelectedAsNonPlayerCell.Invoke();
            }
        }
        else
        {
            if (_wasPlayerCell)
            {
                Events.OnRefreshDeselectedAsPlayerCell.Invoke();
            }
			else
            {
                Events.OnRefreshDeselectedAsNonPlayerCell.Invoke();
            }
        }
    }

    [ContextMenu("Set Discovered")]
    void SetDummyDiscovered() // for editor
    {
        SetDiscoverType(DummyDiscovered);
    }
	
	/// <summary>
	/// Gives every listed canvas the same order: SortingOrderAbovePillar when inFront is true,
	/// otherwise SortingOrderBelowPillar.
	/// </summary>
	void SetCanvasesByPillar(bool inFront)
	{
		int sortingOrder = inFront ? SortingOrderAbovePillar : SortingOrderBelowPillar;

		for (int i = 0; i < CanvasesInFrontOfPillar.Count; i++)
		{
			CanvasesInFrontOfPillar[i].sortingOrder = sortingOrder;
		}
	}
	
	void Awake()
	{
		// VisitedButton must be assigned before Awake, because the click handler is wired here
		// only once.
		VisitedButton.onClick.AddListener(OnButtonClicked);
	}
	
	/// <summary>
	/// Jump permission is checked first, so a blocked jump goes to the manager's JumpAttempt even
	/// on the player's own tile. Otherwise a tile with Player content only logs, and any other tile
	/// asks the hub state to travel to CellID.
	/// </summary>
	void OnButtonClicked()
	{
		if (!MinimapScreenHexManager.Instance.CanJump)
		{
			Debug.LogWarning("Cannot jump", gameObject);
			MinimapScreenHexManager.Instance.JumpAttempt();
			return;
		}
		else if (ContentType == HexTileNavigationContentType.Player)
		{
			Debug.LogWarning("Nothing happens, here you are, in this cell " + CellID, gameObject);
		}
		else
		{
			Debug.LogWarning("FIX STATE - Button clicked to travel on " + CellID, gameObject);
			GameLogic.Instance.GetState<GameStateHub>().TravelToPoint(CellID);
		}
	}

	public void SetTileData(Point2Int cellID)
	{
		CellID = cellID;
	}

    public void UpdateFromCell(GalaxyHexCell cell, bool isArrivalCell)
    {
		// This is stored before the null checks, so it updates even when the method returns early.
		IsArrivalCell = isArrivalCell;

        GalaxyHexCell currentCell = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
        bool newIsPlayerCell = cell == currentCell;

        // An early return leaves _wasPlayerCell and all visuals as they were.
        if (cell == null)
        {
            Debug.LogException(new System.NullReferenceException("Cell is null"));
            return;
        }
        if (currentCell == null)
        {
            Debug.LogException(new System.NullReferenceException("CurrentCell is null"));
            return;
        }

		// Events fire only on a transition. When the player moves from tile A to tile B, A raises
		// OnUpdateAsNonPlayerCell, B raises OnUpdateAsPlayerCell, and every other tile raises
		// nothing.
		if (_wasPlayerCell != newIsPlayerCell)
		{
            if (!Events.UseEventsOnlyOnArrivalCell || IsArrivalCell)
            {
                if (newIsPlayerCell)
                {
                    Events.OnUpdateAsPlayerCell.Invoke();
                }
                else
                {
                    Events.OnUpdateAsNonPlayerCell.Invoke();
                }
            }
		}
		// This is cached even when the events were suppressed, so later selection refreshes still
		// see the correct status.
		_wasPlayerCell = newIsPlayerCell;
		
		PlayerLocationGameObjects.GameObjectSetActive(newIsPlayerCell); // if this is the player cell show the PlayerLocation marker
		ArrivalPointGameObjects.GameObjectSetActive(isArrivalCell);

		// Player and arrival tiles get the higher sorting order so their canvases draw above the
		// pillar.
		SetCanvasesByPillar(newIsPlayerCell || isArrivalCell);
		
		// The travel button shows only on the arrival cell, and only when that cell lies in a
		// different sector than the player's cell.
		bool activeState = isArrivalCell && ( currentCell.MySector != cell.MySector );
		
        if (VisitedButton.gameObject.activeSelf != activeState) // not the same gameobject setActive
        {
            VisitedButton.gameObject.SetActive(activeState);
        }
		
		if (activeState)
		{
			// The sound and accessibility data are refreshed only while the button is visible.
			VisitedButtonAudioUIClick.UsePositiveSound = MinimapScreenHexManager.Instance.CanJump;
			VisitedButtonAudioUIClick.ForceUpdatePlayData(); // set accessibility UI
		}

        Pillar.Setup(MinimapScreenHexManager.Instance.CanJump);

        HexTileNavigationContentType contentType = GameplayContentUtilities.HexTileContentToNavigationContent(cell.ContentType);
        SetBackgroundColor(cell.DiscoverState, contentType);
        SetDiscoverType(cell.DiscoverState);
        // A cell whose CentralSituation evaluates false counts as having its content present. The
        // content icon is shown only for Visited cells.
        SetContentType(cell.CentralSituation ? cell.CentralSituation.GetIsContentPresent() : true, contentType, cell.DiscoverState == HexTileDiscoverStateType.Visited);
    }

    /// <summary>
    /// Visited cells take the outline color from their content-type definition, and other cells
    /// take it from their discover-state definition. The galaxy override replaces both, and the
    /// chosen color goes to matching DiscoverData images and then the button.
    /// </summary>
    void SetBackgroundColor(HexTileDiscoverStateType discoverType, HexTileNavigationContentType contentType)
    {
        MinimapScreenDisplayData.LegendItemDefinition stateDefinition = DisplayData.SectorDiscoverabilityDefinitions[(int)discoverType];
        MinimapScreenDisplayData.LegendItemDefinition typeDefinition = DisplayData.SectorTypeDefinitions[(int)contentType];
        
        // if we're using the interesting content color then we should go with the type outline color
        Color backgroundColor = discoverType == HexTileDiscoverStateType.Visited ? typeDefinition.OutlineColor : stateDefinition.OutlineColor;

        // override if galaxy color is active
        if (DisplayData.OverrideWithGalaxyColor)
        {
            backgroundColor = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.UIData.OverrideHexOutlineColor;
        }

        for (int i = 0; i < DiscoverData.Count; i++)
        {
            DiscoverData[i].UpdateByColor(discoverType, backgroundColor);
        }

        // EmptyColor is swapped in after the images are colored, so it affects only the button.
        // For example, a Visited cell whose type definition IsEmpty keeps the type outline on its
        // images, while all four button shades derive from EmptyColor.
        if (ColorButtonByContent)
        {
            // handle empty cell colorization
            if (discoverType == HexTileDiscoverStateType.Visited)
            {
                if (typeDefinition.IsEmpty)
                {
                    backgroundColor = DisplayData.EmptyColor;
                }
            }
            else if (stateDefinition.IsEmpty)
            {
                backgroundColor = DisplayData.EmptyColor;
            }

            ColorBlock block = VisitedButton.colors;
            block.normalColor = ButtonColorShiftData[0].ShiftColor(backgroundColor);
            block.highlightedColor = ButtonColorShiftData[1].ShiftColor(backgroundColor);
            block.pressedColor = ButtonColorShiftData[2].ShiftColor(backgroundColor);
            block.disabledColor = ButtonColorShiftData[3].ShiftColor(backgroundColor);
            VisitedButton.colors = block;
        }
    }

    /// <summary>
    /// Does nothing unless this is the first call or the state changed. The icon is hidden when the
    /// definition has no sprite.
    /// </summary>
    public void SetDiscoverType(HexTileDiscoverStateType newState)
    {
        if (!_wasDiscoverStateSet || newState != DiscoverState)
        {
            _wasDiscoverStateSet = true;
            DiscoverState = newState;
            MinimapScreenDisplayData.LegendItemDefinition stateDefinition = DisplayData.SectorDiscoverabilityDefinitions[(int)DiscoverState];

            DiscoveredIconImage.gameObject.SetActive(stateDefinition.IconSprite != null);
            DiscoveredIconImage.sprite = stateDefinition.IconSprite;
            DiscoveredIconImage.color = stateDefinition.IconColor;

            for (int i = 0; i < DiscoverData.Count; i++)
            {
                DiscoverData[i].UpdateByState(DiscoverState);
            }
        }
    }

    /// <summary>
    /// Unlike SetDiscoverType, this applies on every call. isActive controls visibility, and
    /// isMyContentPresent chooses between the present and non-present colors.
    /// </summary>
    public void SetContentType(bool isMyContentPresent, HexTileNavigationContentType newType, bool isActive)
    {
        ContentType = newType;
        MinimapScreenDisplayData.LegendItemDefinition typeDefinition = DisplayData.SectorTypeDefinitions[(int)ContentType];

        ContentIconImage.gameObject.SetActive(isActive && typeDefinition.IconSprite != null);
        ContentIconImage.color = isMyContentPresent ? typeDefinition.IconColor : typeDefinition.IconColorNonPresent;
        ContentIconImage.sprite = typeDefinition.IconSprite;
    }

    /// <summary>
    /// Uses the graphic's raycastTarget as the stored navigation state. A hidden button keeps its
    /// previous settings until it is visible again.
    /// </summary>
    public void SetNavigation(bool canNavigate)
    {
        if (VisitedButton.gameObject.activeSelf && VisitedButton.targetGraphic.raycastTarget != canNavigate)
        {
            Navigation navigation = VisitedButton.navigation;
            navigation.mode = canNavigate ? Navigation.Mode.Automatic : Navigation.Mode.None;
            VisitedButton.navigation = navigation;
            VisitedButton.targetGraphic.raycastTarget = canNavigate;
        }
    }
}
