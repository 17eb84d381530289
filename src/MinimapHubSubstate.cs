/*
 * Minimap screen substate. On each start it fills the hex minimap from the current galaxy, scales
 * the layout to the screen aspect ratio, builds the legend once, and shows the galaxy name and
 * space-jump status. Jump availability comes from GalaxySpaceJumpManager when it exists. It drives
 * the status text, the cannot-jump panel, sector navigation and the title and status colors. A
 * listener added in Initialize clears minimap data whenever the game enters a loading state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MinimapHubSubstate : BaseGameSubstate
{
	[Header("Dynamic Content")]
	public Text GalaxyNameText;
	[Header("Legend")]
	public MinimapScreenDisplayData LegendDisplayData;
	[FormerlySerializedAs("LegendTransform")]
	public RectTransform LegendRoot;
	public MinimapLegendItem LegendItemPrefab;
	[Header("Space Jump Properties")]
	public Text SpaceJumpStatusText;
	public GameObject CannotJumpPanel;
	public Text CannotJumpStatusText;
	public List<Image> SpaceJumpTitleImages = new List<Image>();
	public List<Image> SpaceJumpStatusImages = new List<Image>();
	public Color SpaceJumpEnabledTitleColor = Color.green;
	public Color SpaceJumpEnabledStatusColor = Color.green;
	public Color SpaceJumpDisabledTitleColor = Color.red;
	public Color SpaceJumpDisabledStatusColor = Color.red;
	[Header("Coloring")]
	public MinimapScreenColorManager MinimapScreenColorManager;

	[Header("Scaling")]
	public float AspectRatioDefaultValue = 16.0f / 9.0f;
	public float AspectRatioMin = 5.0f / 4.0f;
	public float AspectRatioMarginError = 0.01f;
	public Vector2 AspectRatioScaleRange = new Vector2(1.0f, 0.75f);
	public List<Transform> AspectRatioScaleObjects = new List<Transform>();

	/// <summary>
	/// A value of -1 makes the first call apply, because any real aspect ratio differs from it by
	/// more than the margin.
	/// </summary>
	private float _lastAppliedRatio = -1f;



	private bool _legendPopulated = false;

	private void ApplyAspectRatioScale()
	{
		float aspectRatio = (float)Screen.width / Screen.height;

		// Ratios within the margin of the last applied one are skipped. Ratios wider than the
		// default are recorded but leave the current scale unchanged.
		if (Mathf.Abs(_lastAppliedRatio - aspectRatio) < AspectRatioMarginError)
			return;

		_lastAppliedRatio = aspectRatio;

		if (aspectRatio <= AspectRatioDefaultValue + AspectRatioMarginError)
		{
			// Scale shrinks from the range's x toward its y as the ratio narrows from the default
			// to the minimum. With defaults, a ratio of 1.5 gives t = (1.778 - 1.5) / (1.778 -
			// 1.25) ≈ 0.53 and a scale of about 0.87. A 4:3 ratio gives about 0.79, and anything
			// narrower than 1.25 clamps to 0.75.
			float t = Mathf.Clamp01(Mathf.InverseLerp(AspectRatioDefaultValue, AspectRatioMin, aspectRatio));
			float scale = Mathf.Lerp(AspectRatioScaleRange.x, AspectRatioScaleRange.y, t);

			for (int i = 0; i < AspectRatioScaleObjects.Count; i++)
			{
				AspectRatioScaleObjects[i].localScale = scale * Vector3.one;
			}
		}
	}


	public void SetSpaceJumpStatus(string text, bool canJump)
	{
		// Without a jump manager, as in OnStateStart, the given status text is shown.
		SpaceJumpStatusText.text = GalaxySpaceJumpManager.Instance == null ? text : canJump ? GalaxySpaceJumpManager.Instance.CanJumpMessage : GalaxySpaceJumpManager.Instance.CannotJumpMessage;
		// The panel is switched only when its state differs; when jumping is blocked, the given
		// status text is shown inside it.
		if (canJump)
		{
			if (CannotJumpPanel.activeSelf)
			{
				CannotJumpPanel.SetActive(false);
			}
		}
		else
		{
			CannotJumpStatusText.text = text;
			if (!CannotJumpPanel.activeSelf)
			{
				CannotJumpPanel.SetActive(true);
			}
		}

		List<SectorMinimapUIDisplay> sectorUIInstances = MinimapScreenHexManager.Instance.SectorUIInstances;
		for (int i = 0; i < sectorUIInstances.Count; i++)
		{
			// Each sector display gets navigation turned on or off to match the jump availability.
			sectorUIInstances[i].SetNavigation(canJump);
		}

		Color color = canJump ? this.SpaceJumpEnabledTitleColor : this.SpaceJumpDisabledTitleColor;
		for (int i = 0; i < this.SpaceJumpTitleImages.Count; i++)
		{
			this.SpaceJumpTitleImages[i].color = color;
		}

		color = canJump ? this.SpaceJumpEnabledStatusColor : this.SpaceJumpDisabledStatusColor;
		for (int i = 0; i < this.SpaceJumpStatusImages.Count; i++)
		{
			this.SpaceJumpStatusImages[i].color = color;
		}
	}

	public override void Initialize(AbstractStateContainer container)
	{
		base.Initialize(container);
		GameLogic.Instance.OnStateChanged.AddListener(this.OnStateChangedListener);
	}



	private void PopulateLegend()
	{
		// The flag is set first so later starts never rebuild the legend; its items stay under
		// LegendRoot.
		this._legendPopulated = true;
		List<MinimapScreenDisplayData.LegendItemDefinition> list = new List<MinimapScreenDisplayData.LegendItemDefinition>();
		for (int i = 0; i < this.LegendDisplayData.SectorTypeDefinitions.Length; i++)
		{
			if (this.LegendDisplayData.SectorTypeDefinitions[i].IsInLegend)
			{
				list.Add(this.LegendDisplayData.SectorTypeDefinitions[i]);
			}
		}
		for (int i = 0; i < this.LegendDisplayData.SectorDiscoverabilityDefinitions.Length; i++)
		{
			if (this.LegendDisplayData.SectorDiscoverabilityDefinitions[i].IsInLegend)
			{
				list.Add(this.LegendDisplayData.SectorDiscoverabilityDefinitions[i]);
			}
		}
		// Sorts by ascending LegendIndex. The comparer never returns 0, so the order of items with
		// equal indices is not fixed.
		list.Sort((MinimapScreenDisplayData.LegendItemDefinition a, MinimapScreenDisplayData.LegendItemDefinition b) => (a.LegendIndex < b.LegendIndex) ? -1 : 1);
		for (int i = 0; i < list.Count; i++)
		{
			MinimapLegendItem minimapLegendItem = UnityEngine.Object.Instantiate<MinimapLegendItem>(this.LegendItemPrefab, this.LegendRoot);
			minimapLegendItem.Setup(list[i]);
			// The scale is reset after parenting so the item is not affected by the parent's
			// scale.
			minimapLegendItem.transform.localScale = Vector3.one;
		}
	}

	private void OnStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
	{
		if (newState is GameStateLoading)
		{
			MinimapScreenHexManager.Instance.ClearData();
		}
	}

	public override void OnStateStart(AbstractMachineState lastState)
	{
		base.OnStateStart(lastState);

		// Without a jump manager, jumping counts as available and the status text is empty.
		bool isSpaceJumpAvailable = true;
		string spaceJumpStatus = string.Empty;
		if (GalaxySpaceJumpManager.Instance != null)
		{
			isSpaceJumpAvailable = GalaxySpaceJumpManager.Instance.GetCurrentJumpStatus(out spaceJumpStatus);
		}
		else
		{
			Debug.LogWarning("No GalaxySpaceJumpManager found!", this.gameObject);
		}

		GalaxyHexGridGeneration galaxyGeneration = GalaxyHexGridGeneration.Instance;
		if (galaxyGeneration != null)
		{
			MinimapScreenHexManager.Instance.SetupData(galaxyGeneration.Sectors, isSpaceJumpAvailable);

			// With the reveal-all global string, every cell visible on the minimap is marked
			// Visited and all sectors are redrawn.
			if (PlayerReferenceManager.Instance.HasGlobalString(Belvaren.Data.GameplaySettings.GameplaySettings.Instance.RunGlobalStringRevealAll))
			{
				List<GalaxyHexCell> cells = galaxyGeneration.GridCells.Cells;
				for (int i = 0; i < cells.Count; i++)
				{
					if (cells[i].IsVisibleOnMinimapFinal)
					{
						cells[i].DiscoverState = HexTileDiscoverStateType.Visited;
					}
				}
				MinimapScreenHexManager.Instance.UpdateAll(galaxyGeneration.Sectors);
			}
		}
		else
		{
			Debug.LogWarning("No GalaxyHexGridGeneration instance found!", this.gameObject);
		}
		ApplyAspectRatioScale();
		if (!this._legendPopulated)
		{
			this.PopulateLegend();
		}

		this.GalaxyNameText.text = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.BiomeDisplayName;
		this.SetSpaceJumpStatus(spaceJumpStatus, isSpaceJumpAvailable);
		// Runs after SetSpaceJumpStatus has set sector navigation.
		MainNavigationGroup.CollectAndBake();
		this.MinimapScreenColorManager.SetupToBiomeID(GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID);
	}

	public override void OnBack()
	{
	}
}
