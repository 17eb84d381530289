using System.Collections.Generic;
using UnityEngine;

// All the generation / position determination is handled here
public class GalaxyHexGridGeneration : MonoBehaviour, IDrawGizmoControl
{
	private static GalaxyHexGridGeneration _instance;
	public static GalaxyHexGridGeneration Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<GalaxyHexGridGeneration>();
			}
			return _instance;
		}
	}

	private void OnDestroy()
	{
		// Sectors
		Sectors.Clear();

		// Cells
		GridCells.ClearData();

		// Edges
		GridEdges.ClearData();

		// Vertices
		GridVertices.ClearData();

		_instance = null;
	}

	// basic generation logic - in this instance
	[Header("Final Generated Data Reference - Do Not Edit")]
	public int StartingSectorIndex;
	public GalaxySector StartingSectorGet
	{
		get
		{
			return Sectors[StartingSectorIndex];
		}
	}

	public List<GalaxySector> Sectors = new List<GalaxySector>();
	public GalaxyHexGridCells GridCells;
	public GalaxyHexGridEdges GridEdges;
	public GalaxyHexGridVertex GridVertices;
	private Transform _myTransform;

	[Header("Temporary debug variables")]
	public bool UsePrefabsForGridElements;
	public GameObject CellPrefab;
	public GameObject EdgePrefab;
	public GameObject VertexPrefab;

	// seed related
	[Header("Situations Generation - Overrides")]
	public bool ForceStartingArrivalCellWithPortal;

	// forbid ambush situation in the starting arrival cell
	public bool ForceStartingCellNonAmbush;

	// use arrival portal scenes
	public bool UseArrivalPortalSituations;

	// starting sector consists of the arrival portal cell only
	public bool StartingSectorIsPortalArrivalOnly = true;

	[Header("Generation override - tutorial related")]
	public bool GenerateOnlyCustomSectors;
	public bool IgnoreReservedCellsForCustomSectors;

	// variety filtering ( filter using max allowed size )
	[Header("Size Filtering - use only valid implicit size situations")]
	public bool UseSizeFiltering = true;

	[Header("Runtime - Current")]
	public int FinalPortalCount;
	public int FinalKeyCount;

	[Header("Situation Process Options")]
	public bool SkipCentralSituationSpawning;
	public bool SkipCentralDecoratorSituationSpawning;
	public bool SkipVertexSituationSpawning;
	public bool SkipEdgeSituationSpawning;
	public bool SkipEdgeFillerSituationSpawning;
	public bool LogCentralSituationSizeVsDecoratorSizeWarning;

	[Header("DO NOT EDIT - set from runtime")]
	public GalaxyBiomeGenerationData RuntimeGenerationData;
	public bool AreEdgeSituationsDone;

	private System.Action _generateAllCallback;
	private System.Action<float> _generateAllProgressCallback;

	// grid generation logic
	[Header("Generation Disconnected Inside Rect Properties")]
	public bool FirstRandomSectorOriginIsCenter = true;
	public int MinX = -15;
	public int MaxX = 15;
	public int MinY = -5;
	public int MaxY = 5;

	// seed
	[Header("Seed")]
	public bool UseCustomSeed;
	public int CustomSeed;

	[Header("Seed-Do Not Edit!")]
	[SerializeField]
	private Random.State _storedSeedState;

	[Header("Generation Specific")]
	public Point2Int CustomSectorCountRange = new Point2Int(2, 2);
	public Point2Int SectorCountRange = new Point2Int(3, 5);
	public Point2Int CellsPerSectorCount = new Point2Int(2, 4);

	public bool ForceCountedSituationDrafting = true;

	[Header("Note - portal count is forced to be less than the sector count")]
	public int PortalCount = 1;
	public int KeyCount = 3;

	[Header("Shop")]
	public float ShopChance = 0.75f;
	public int ShopOccurenceForcedPerBiomes = 3;

	[Header("Central Situation")]
	public float CentralSituationRotationQuant = 60;
	public Point2Int CentralSituationRotationQuantCount = new Point2Int(0, 5);

	#region situation

	#region decorator situations
	[Header("Situation Decorator Options")]
	public Point2Int DecoratorCountRange = new Point2Int(3, 6);
	public float DecoratorRadialAngleOffsetFromUniform = 0.25f;
	#endregion

	#region UI
	// Process for Generation
	[Header("Progress Variables")]
	public float GridDataProgress = 0.05f;
	public float SituationDataProgress = 0.1f;
	public float CentralSituationProgress = 0.6f;
	public float CentralDecoratorSituationProgress = 0.7f;
	public float VertexSituationProgress = 0.8f;
	public float EdgeSituationProgress = 0.9f;
	public float EdgeFillerSituationProgress = 1;
	#endregion

	// Gizmos
	[Header("Gizmos")]
	public bool AlwaysDrawGizmos = true;
	public bool DrawGizmosSelected = true;

	[Header("Gizmos Sectors")]
	// sectors
	public bool DrawSectorGizmos = true;

	[Header("Gizmos Sector Grid")]

	public bool DrawSectorGridGizmos;

	[Header("Gizmos Cell")]
	// cell
	public bool DrawCellToEdgeGizmos;
	public bool DrawCellToVertexGizmos;
	
	[Header("Gizmos Cell decorators - after data is set")]
	// decorators
	public bool DrawCellToDecoratorGizmos;

	[Header("Gizmos Edge")]
	// edge
	public bool DrawEdgeToCellGizmos = true;
	public bool DrawEdgeToVertexGizmos = true;

	[Header("Gizmos Vertex")]
	// vertex
	public bool DrawVertexToEdgeGizmos;

	[Header("Gizmos Edge Fillers")]
	// edge filler
	public bool DrawEdgeFillerGizmos = true;
	#endregion

	#region Gizmoss
	// gizmoss
	private void OnDrawGizmos()
	{
		if (AlwaysDrawGizmos)
		{
			DrawGizmos();
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (DrawGizmosSelected)
		{
			DrawGizmos();
		}
	}

	private void DrawGizmos()
	{
		// valid to be drawn this frame ( non time dependent values here )
		if (CanDrawGizmos() == false)
		{
			return;
		}

		// draw sector
		if (DrawSectorGizmos)
		{
			for (int i = 0; i < Sectors.Count; i++)
			{
				Sectors[i].DrawGizmosCustom();
			}
		}

		// draw cell
		for (int i = 0; i < GridCells.Cells.Count; i++)
		{
			GalaxyHexCell cell = GridCells.Cells[i];
			cell.DrawGizmos();
			if (DrawCellToEdgeGizmos)
			{
				cell.DrawGizmosEdgeConnection();
			}
			if (DrawCellToVertexGizmos)
			{
				cell.DrawGizmosVertexConnection();
			}
			if (DrawCellToDecoratorGizmos)
			{
				cell.DrawGizmosDecorators();
			}
		}

		// draw edge
		for (int i = 0; i < GridEdges.Cells.Count; i++)
		{
			GalaxyHexEdge edge = GridEdges.Cells[i];
			edge.DrawGizmos();
			if (DrawEdgeToCellGizmos)
			{
				edge.DrawGizmosCellConnection();
			}
			if (DrawEdgeToVertexGizmos)
			{
				edge.DrawGizmosVertexConnection();
			}
		}

		// draw vertex
		for (int i = 0; i < GridVertices.Cells.Count; i++)
		{
			GalaxyHexVertex vertex = GridVertices.Cells[i];
			vertex.DrawGizmos();
			if (DrawVertexToEdgeGizmos)
			{
				vertex.DrawGizmosEdgeConnection();
			}
		}

		// draw edge filler rects
		if (DrawEdgeFillerGizmos)
		{
			if (AreEdgeSituationsDone == true)
			{
				GizmosDrawEdgeFillerData();
			}
		}

		if (DrawSectorGridGizmos)
		{
			List<Point2Int> ids = HexLibrary.GetHexRectCellIDs(Point2Int.Zero, MinX, MaxX, MinY, MaxY);
			for (int i = 0; i < ids.Count; i++)
			{
				GalaxyHexDataManager.Instance.DrawGizmoHexOuter(transform.position + ids[i].GetPositionForCell());
			}
		}
	}

	public bool CanDrawGizmos()
	{
		return false;
	}

	private void GizmosDrawEdgeFillerData()
	{
		List<GalaxyHexVertex> vertices = GridVertices.Cells;
		int verticesCount = vertices.Count;

		for (int i = 0; i < verticesCount; i++)
		{
			GalaxyHexVertex v = vertices[i];

			if (v.HasThreeEdges == true)
			{
				GizmosProcessEdgeFromVertex(v, v.Edge1, 0);
				GizmosProcessEdgeFromVertex(v, v.Edge2, 1);
				GizmosProcessEdgeFromVertex(v, v.Edge3, 2);
			}
			else
			{
				if (v.Edge1 == null)
				{
					GizmosProcessEdgeFromVertex(v, v.Edge2, 0);
					GizmosProcessEdgeFromVertex(v, v.Edge3, 1);
				}
				else if (v.Edge2 == null)
				{
					GizmosProcessEdgeFromVertex(v, v.Edge3, 0);
					GizmosProcessEdgeFromVertex(v, v.Edge1, 1);
				}
				else if (v.Edge3 == null)
				{
					GizmosProcessEdgeFromVertex(v, v.Edge1, 0);
					GizmosProcessEdgeFromVertex(v, v.Edge2, 1);
				}
				else
				{
					GizmosProcessEdgeFromVertex(v, v.Edge1, 0);
					GizmosProcessEdgeFromVertex(v, v.Edge2, 1);
				}
			}
		}
	}

	private void GizmosProcessEdgeFromVertex(GalaxyHexVertex vertex, GalaxyHexEdge e, int vertexMarkerIndex)
	{
		if (vertex.VertexSituationIndex == -1)
		{
			return;
		}

		Vector2 vertexPosition = vertex.WorldPosition;
		Vector2 edgePositon = e.WorldPosition;

		Transform vertexMarkerTransform = vertex.VertexSituation.GetMarkerAtIndex(vertexMarkerIndex);
		if (e.CorridorSituation == null)
		{
			// Edge not initialized from SituationRuntimeData, thus it doesnt have corridor scene loaded
			return;
		}
		Transform edgeMarkerTransform = null;
		if (vertex == e.Vertex1)
		{
			edgeMarkerTransform = e.CorridorSituation.GetMarkerAtIndex(0);
		}
		else
		{
			edgeMarkerTransform = e.CorridorSituation.GetMarkerAtIndex(1);
		}

		Vector2 v1Pos = vertexMarkerTransform.position;
		Vector2 v2Pos = edgeMarkerTransform.position;

		Vector2 lp1 = GeometryUtilities.NearestPointOnLineV2(vertexPosition, edgePositon, v1Pos);
		Vector2 lp2 = GeometryUtilities.NearestPointOnLineV2(vertexPosition, edgePositon, v2Pos);

		// defaults for corridor sizes
		float RectWidth = GalaxyHexDataManager.Instance.MaxCorridorLengthX;
		float angle = 0;

		// center position / half distance from a to b
		Vector2 rectDirection;
		if (vertex == e.Vertex1)
		{
			rectDirection = lp2 - lp1;
		}
		else
		{
			rectDirection = lp1 - lp2;
		}

		angle = Vector2Extension.ToAngleDegrees(rectDirection);

		Gizmos.color = Color.white;
		Gizmos.DrawLine(vertexPosition, v1Pos);
		Gizmos.color = Color.red;
		Gizmos.DrawLine(v1Pos, v2Pos);
		Gizmos.color = Color.white;
		Gizmos.DrawLine(v2Pos, edgePositon);

		GizmoUtilities.DrawRectAtAngle((lp1 + lp2) * 0.5f, new Vector2(0.5f * rectDirection.magnitude, RectWidth * 0.5f), Color.red, angle);

		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(vertexPosition, edgePositon);

		Gizmos.color = Color.green;
		Gizmos.DrawLine(lp1, v1Pos);
		Gizmos.DrawLine(lp2, v2Pos);
	}
	#endregion

	// progress relational
	#region Callback
	public void SetAllSkipFlags(bool flag)
	{
		SkipCentralSituationSpawning = flag;
		SkipCentralDecoratorSituationSpawning = flag;
		SkipVertexSituationSpawning = flag;
		SkipEdgeSituationSpawning = flag;
		SkipEdgeFillerSituationSpawning = flag;
	}

	public void GenerateAll(System.Action callback = null, System.Action<float> progressCallback = null)
	{
		GeneratorPrepare();

		_generateAllCallback = callback;
		_generateAllProgressCallback = progressCallback;

		LogProgress(0);
		GenerateGridData();

		GenerateSituationData();
	}

	private void EndCallback()
	{
		GeneratorDone();

		if (_generateAllCallback != null)
		{
			_generateAllCallback();
			_generateAllCallback = null;
		}
	}

	private void PrepareSceneRuntimeLoadDataCell(SceneRuntimeLoadDataCell dataCell)
	{
		if (UseCustomSeed == true)
		{
			dataCell.UseCustomSeed = true;
			dataCell.CustomSeed = Random.Range(int.MinValue, int.MaxValue);
		}
	}

	private void GeneratorPrepare()
	{
		if (UseCustomSeed == true)
		{
			_storedSeedState = Random.state;
			Random.InitState(CustomSeed);
		}
		else
		{
			_storedSeedState = Random.state;
			Random.InitState(GalaxyProgressRuntimeManager.Instance.CurrentGalaxySeed);
		}

		FillVariablesFromBiomeGenerationData();
	}

	private void FillVariablesFromBiomeGenerationData()
	{
		RuntimeGenerationData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.GenerationData;
		if (RuntimeGenerationData != null)
		{
			MinX = RuntimeGenerationData.MinX;
			MaxX = RuntimeGenerationData.MaxX;
			MinY = RuntimeGenerationData.MinY;
			MaxY = RuntimeGenerationData.MaxY;

			CustomSectorCountRange = RuntimeGenerationData.CustomSectorCountRange;

			SectorCountRange = RuntimeGenerationData.SectorCountRange;
			CellsPerSectorCount = RuntimeGenerationData.CellsPerSectorCount;

			// variable cells per sector count
			if (RuntimeGenerationData.UsePlayerCountDependentCellPerSectorCount == true)
			{
				int playerCountIndex = PlayerReferenceManager.Instance.ActivePlayerCount - 1;
				Point2Int range = RuntimeGenerationData.CellCountRanges[playerCountIndex];
				CellsPerSectorCount.X = range.X;
				CellsPerSectorCount.Y = range.Y;
			}

			// variety filter
			ForceStartingArrivalCellWithPortal = RuntimeGenerationData.ForceStartingArrivalCellWithPortal;
			ForceStartingCellNonAmbush = RuntimeGenerationData.ForceStartingCellNonAmbush;
			UseArrivalPortalSituations = RuntimeGenerationData.UseArrivalPortalSituations;

			StartingSectorIsPortalArrivalOnly = RuntimeGenerationData.StartingSectorIsPortalArrivalOnly;

			// variety filter // custom only
			GenerateOnlyCustomSectors = RuntimeGenerationData.GenerateOnlyCustomSectors;
			IgnoreReservedCellsForCustomSectors = RuntimeGenerationData.IgnoreReservedCellsForCustomSectors;
	
			PortalCount = 1;

			if (GalaxyProgressDataManager.Instance.UseBiomeListShuffle == false)
			{
				// portal count override logic ( only works when not biome shuffling )
				if (RuntimeGenerationData.UsePortalSkip == true)
				{
					if (Random.value < RuntimeGenerationData.ChanceForOnePortal)
					{
						// nothing - stay with the value of one
					}
					else
					{
						int skip = GalaxyProgressDataManager.Instance.GalaxyPortalSkipOffset;
						int index = GalaxyProgressDataManager.Instance.GetBiomeIndexFromID(GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.BiomeID);
						if (index < GalaxyProgressDataManager.Instance.OriginalBiomeDataList.Count - 1 - skip)
						{
							string biomeIDAfterSkip = GalaxyProgressDataManager.Instance.OriginalBiomeDataList[index + 2].BiomeID;
							int biomeEntryCount = AccountReferenceManager.Instance.GlobalProgressionManager.Data.GetBiomeEnterCount(biomeIDAfterSkip);
							if (biomeEntryCount > 0)
							{
								PortalCount = 2;
							}
						}
					}
				}
			}
		}
		else
		{
			Debug.LogError("RuntimeGenerationData is null for the current biome \"" + GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.BiomeID + "\"");
		}
	}

	private void GeneratorDone()
	{
		if (UseCustomSeed == true)
		{
			Random.state = _storedSeedState;
		}
		else
		{
			Random.InitState(GalaxyProgressRuntimeManager.Instance.CurrentGalaxySeed);
		}
	}

	public void LogProgress(float value)
	{
		if (_generateAllProgressCallback != null)
		{
			_generateAllProgressCallback(value);
		}
	}
	#endregion

	#region utilities
	private GalaxyHexCell CreateCell(Point2Int p)
	{
		GameObject go = new GameObject("Cell " + p);
		GalaxyHexCell returnValue = go.AddComponent<GalaxyHexCell>();

		returnValue.Id = p;
		returnValue.WorldPosition = p.GetPositionForCell();

		Transform t = go.transform;
		t.SetParent(_myTransform);

		t.position = returnValue.WorldPosition;

		if (UsePrefabsForGridElements == true)
		{
			Instantiate(CellPrefab, returnValue.WorldPosition, Quaternion.identity, t);
		}

		return returnValue;
	}

	private GalaxyHexEdge CreateEdge(Point2Int p, HexSide side)
	{
		GameObject go = new GameObject("Edge " + p);
		GalaxyHexEdge returnValue = go.AddComponent<GalaxyHexEdge>();

		returnValue.Id = p;

		// different positions / types for edge
		if (side == HexSide.TopRight || side == HexSide.BottomLeft)
		{
			returnValue.TiltType = GalaxyHexEdge.EdgeTiltType.TopLeft;
		}
		else if (side == HexSide.Top || side == HexSide.Bottom)
		{
			returnValue.TiltType = GalaxyHexEdge.EdgeTiltType.Horizontal;
		}
		else
		{
			returnValue.TiltType = GalaxyHexEdge.EdgeTiltType.TopRight;
		}
		returnValue.WorldPosition = p.GetPositionForEdge();

		Transform t = go.transform;

		t.position = returnValue.WorldPosition;

		if (UsePrefabsForGridElements == true)
		{
			Instantiate(EdgePrefab, returnValue.WorldPosition, Quaternion.identity, t);
		}

		return returnValue;
	}

	private GalaxyHexVertex CreateVertex(Point2Int p, Vector3 position, bool is0Degrees, Point2Int cell1Id, Point2Int cell2Id, Point2Int cell3Id)
	{
		GameObject go = new GameObject("Vertex " + p);
		GalaxyHexVertex returnValue = go.AddComponent<GalaxyHexVertex>();

		returnValue.Id = p;
		returnValue.WorldPosition = position;
		returnValue.Is0Degrees = is0Degrees;

		returnValue.Cell1Id = cell1Id;
		returnValue.Cell2Id = cell2Id;
		returnValue.Cell3Id = cell3Id;

		if (GridCells.HasCell(cell1Id) == true)
		{
			returnValue.Cell1 = GridCells.GetCell(cell1Id);
		}

		if (GridCells.HasCell(cell2Id) == true)
		{
			returnValue.Cell2 = GridCells.GetCell(cell2Id);
		}

		if (GridCells.HasCell(cell3Id) == true)
		{
			returnValue.Cell3 = GridCells.GetCell(cell3Id);
		}

		Transform parentTransform = null;

		if (returnValue.Cell1)
		{
			parentTransform = returnValue.Cell1.MySector.Transform;
		}
		if (returnValue.Cell2)
		{
			parentTransform = returnValue.Cell2.MySector.Transform;
		}
		if (returnValue.Cell3)
		{
			parentTransform = returnValue.Cell3.MySector.Transform;
		}

		Transform t = go.transform;
		t.SetParent(parentTransform);

		t.position = returnValue.WorldPosition;

		if (UsePrefabsForGridElements == true)
		{
			Instantiate(VertexPrefab, returnValue.WorldPosition, Quaternion.identity, t);
		}

		return returnValue;
	}

	private GalaxySector CreateSector(List<GalaxyHexCell> cells, GalaxyHexCell arrivalCell)
	{
		string goName = "Sector " + Sectors.Count + (arrivalCell ? arrivalCell.Id.ToString() : "No arrival cell yet");
		GameObject go = new GameObject(goName);
		GalaxySector returnValue = go.AddComponent<GalaxySector>();

		returnValue.ArriveCell = arrivalCell;
		returnValue.Cells = cells;

		Transform t = go.transform;
		t.SetParent(_myTransform);

		t.position = cells[0].WorldPosition;

		// cells actual connection for hierarchy & back for cells to see their sector
		for (int i = 0; i < cells.Count; i++)
		{
			cells[i].MySector = returnValue;
			cells[i].Transform.SetParent(t);
		}

		returnValue.ID = Sectors.Count;

		return returnValue;
	}
	#endregion

	#region generation
	[ContextMenu("Build Dictionary Data")]
	private void BuildDictionaryData()
	{
		GridCells.BuildData();
		GridEdges.BuildData();
		GridVertices.BuildData();
	}

	// grid data
	public void GenerateGridData()
	{
		if (_myTransform == null)
		{
			_myTransform = transform;
		}

		// split disconnected sectors
		InitializeSectorsAndCells();

		// transforms dictionaries for later information transfer ( sector data -> cell data -> situation data )
		BuildDictionaryData();

		// also connects cells with other cells & sectors
		ConnectCells();

		ConnectVerticesAndEdges();

		PassAllGridDataForNonGeneration();

		LogProgress(GridDataProgress);
	}

	private void RemoveReservedCells(ref HashSet<Point2Int> customSectorGridPoints)
	{
		if (IgnoreReservedCellsForCustomSectors == false)
		{
			List<Point2Int> reservedCells = GalaxyCustomDataManager.Instance.ReservedCells;
			for (int i = 0; i < reservedCells.Count; i++)
			{
				Point2Int p = reservedCells[i];

				// remove center
				customSectorGridPoints.Remove(p);

				// remove ring
				Point2Int[] ringIDs = HexLibrary.GetRingCellIndices(p, 1);
				for (int j = 0; j < ringIDs.Length; j++)
				{
					customSectorGridPoints.Remove(ringIDs[j]);
				}
			}
		}
	}

	private void InitializeSectorsAndCells()
	{
		// grid logic
		List<Point2Int> gridPoints = HexLibrary.GetHexRectCellIDs(Point2Int.Zero, MinX, MaxX, MinY, MaxY);

		HashSet<Point2Int> gridPointsSet = new HashSet<Point2Int>();
		for (int i = 0; i < gridPoints.Count; i++)
		{
			gridPointsSet.Add(gridPoints[i]);
		}

		// copy from exported variables ( without inspector drag and dropping )
		FinalKeyCount = KeyCount;
		FinalPortalCount = PortalCount;

		List<SectorDefinitionData> customSectorDefinitions = GalaxyCustomDataManager.Instance.CustomSectorDefinitionDataList;

		// set 
		HashSet<Point2Int> customGridPointsSet = new HashSet<Point2Int>(gridPointsSet);

		// also used Reserved Cells, another list which can be added from overrides
		RemoveReservedCells(ref customGridPointsSet);
		
		// indices from custom sectors to use - x for custom sector definition index, y for custom sector cell variation
		List<Vector2Int> savedOneUsageIndices = new List<Vector2Int>();

		// sector definitions which can be used more than once
		List<int> customSectorSingleUseDefinitionsIndices = new List<int>();
		for (int i = 0; i < customSectorDefinitions.Count; i++)
		{
			SectorDefinitionData data = customSectorDefinitions[i];
			if (data.CanGenerate() == false)
			{
				continue;
			}

			if (data.UseOnce == true)
			{
				Vector2Int v = new Vector2Int(i, data.SectorCellVariationList.RandomIndex());
				if (data.UseCustomPosition == true)
				{
					savedOneUsageIndices.Insert(0, v);
				}
				else
				{
					savedOneUsageIndices.Add(v);
				}
			}
			else
			{
				customSectorSingleUseDefinitionsIndices.Add(i);
			}
		}

		// add situations from the custom sector definitions - permutations of definition's variation possibilities
		int totalCustomSectorCount = HexLibrary.RandomInclusive(CustomSectorCountRange);

		if (customSectorSingleUseDefinitionsIndices.Count > 0)
		{
			// create list of indices
			List<int> customSectorIndicesList = new List<int>(customSectorSingleUseDefinitionsIndices);

			// create dictionary - storage for cell variation indices lists
			Dictionary<int, List<int>> customSectorVariationIndicesLists = new Dictionary<int, List<int>>();
			Dictionary<int, List<int>> customSectorVariationIndicesListsOriginal = new Dictionary<int, List<int>>();
			for (int i = 0; i < customSectorIndicesList.Count; i++)
			{
				// definition index
				int sectorIndex = customSectorIndicesList[i];
				SectorDefinitionData def = customSectorDefinitions[sectorIndex];
				// create a list containing indices for the variations for the definition
				List<int> variationIndic = ListExtension.FillListWithInts(def.SectorCellVariationList.Count);

				// add it into dictionaries
				customSectorVariationIndicesLists.Add(sectorIndex, variationIndic);
				customSectorVariationIndicesListsOriginal.Add(sectorIndex, new List<int>(variationIndic));
			}

			for (int i = 0; i < totalCustomSectorCount; i++)
			{
				// random definition index
				int randomIndex = customSectorIndicesList.RandomIndex();
				int sectorIndex = customSectorIndicesList[randomIndex];
				customSectorIndicesList.RemoveAt(randomIndex);
				if (customSectorIndicesList.Count == 0)
				{
					customSectorIndicesList.AddRange(customSectorSingleUseDefinitionsIndices);
				}

				// random
				int variationIndex = 0;
				List<int> variationIndices = customSectorVariationIndicesLists[sectorIndex];

				int randomVariationIndex = variationIndices.RandomIndex();
				variationIndex = variationIndices[randomVariationIndex];
				variationIndices.RemoveAt(randomVariationIndex);
				if (variationIndices.Count == 0)
				{
					customSectorVariationIndicesLists[sectorIndex] = new List<int>(customSectorVariationIndicesListsOriginal[sectorIndex]);
				}

				savedOneUsageIndices.Add(new Vector2Int(sectorIndex, variationIndex));
			}
		}

		// for custom sector definitions
		for (int i = 0; i < savedOneUsageIndices.Count; i++)
		{
			// custom sector definition variation
			Vector2Int sectorIndices = savedOneUsageIndices[i];
			SectorDefinitionData customSectorDefinitionData = customSectorDefinitions[sectorIndices.x];

			SectorCellsContentData variationData = customSectorDefinitionData.SectorCellVariationList[sectorIndices.y];

			// position distinction
			Point2Int cellPositionRootPoint;
			if (customSectorDefinitionData.UseCustomPosition == true)
			{
				cellPositionRootPoint = variationData.CustomSectorPosition;
			}
			else
			{
				List<Point2Int> possibleRootPoints = new List<Point2Int>();
				for (int k = 0; k < gridPoints.Count; k++)
				{
					Point2Int p = gridPoints[k];

					bool valid = true;

					// check own bounds
					if (customGridPointsSet.Contains(p))
					{
						// valid - intersects the variation's restricted area + its ring it will guard
						for (int j = 0; j < variationData.CellDataList.Count; j++)
						{
							Point2Int positionData = variationData.CellDataList[j].CellPosition;
							Point2Int expandedGridPoint = p + positionData;

							// default case - does not intersect with the grid rect
							if (gridPointsSet.Contains(expandedGridPoint) == false)
							{
								valid = false;
								break;
							}

							// cell usage
							if (IsFreeForTaking(expandedGridPoint) == false)
							{
								valid = false;
								break;
							}

							// custom sector definitions, can intersect each other -> prevent
							if (customGridPointsSet.Contains(expandedGridPoint) == false)
							{
								valid = false;
								break;
							}
						}
					}
					else
					{
						valid = false;
					}

					if (valid == true)
					{
						possibleRootPoints.Add(p);
					}
				}

				if (possibleRootPoints.Count == 0)
				{
					Debug.LogWarning("No valid points for sector at index " + i + " customs sector data " + customSectorDefinitionData.name + ", continuing", customSectorDefinitionData);
					continue;
				}

				cellPositionRootPoint = possibleRootPoints[possibleRootPoints.RandomIndex()];
			}

			GalaxyHexCell actualArriveCell = null;

			// create the cells according to variation variable
			List<GalaxyHexCell> cells = new List<GalaxyHexCell>();
			for (int j = 0; j < variationData.CellDataList.Count; j++)
			{
				CellDefinitionData cellData = variationData.CellDataList[j];

				Point2Int relativeFromCenter = cellData.CellPosition;
				Point2Int finalPoint = cellPositionRootPoint + relativeFromCenter;

				// disallow cells and their outer rings to intersect with other sectors
				customGridPointsSet.Remove(finalPoint);
				gridPoints.Remove(finalPoint);

				Point2Int[] restrictRingCells = HexLibrary.GetRingCellIndices(finalPoint, 1);
				for (int k = 0; k < restrictRingCells.Length; k++)
				{
					customGridPointsSet.Remove(restrictRingCells[k]);
					gridPoints.Remove(restrictRingCells[k]);
				}

				GalaxyHexCell cell = CreateCell(finalPoint);
				cell.CustomCellDefinitionData = cellData;

				cell.IsEdgeVertexDisabled = cellData.IsEdgeVertexDisabled;

				// decrease
				if (cellData.AllowedSituationGameplayContentTypeList.Count == 1)
				{
					if (cellData.AllowedSituationGameplayContentTypeList[0] == SituationGameplayContentType.Key)
					{
						FinalKeyCount--;
					}
					else if (cellData.AllowedSituationGameplayContentTypeList[0] == SituationGameplayContentType.Portal)
					{
						FinalPortalCount--;
					}
				}

				// the actual starting cell of the sector
				if (cellData.IsStartingCell == true)
				{
					actualArriveCell = cell;
				}

				cells.Add(cell);
				GridCells.AddCell(cell);
			}

			// creating the sector
			GalaxySector sec = CreateSector(cells, actualArriveCell);
			sec.CustomSectorDefinitionData = customSectorDefinitionData;
			Sectors.Add(sec);
		}

		int customGeneratedSectorSizeOffset = Sectors.Count;

		// used for last tutorial tweak if config flag is set up
		if (GenerateOnlyCustomSectors == false)
		{
			if (ForceStartingArrivalCellWithPortal == true)
			{
				StartingSectorIndex = customGeneratedSectorSizeOffset;
			}
		
			int minCountFilter = Mathf.Max(FinalPortalCount, FinalKeyCount + 1);

			// sector count is clamped to fit the portal / key count
			int sectorCountMin = Mathf.Max(SectorCountRange.X, minCountFilter);
			if (sectorCountMin != SectorCountRange.X)
			{
				Debug.LogWarning("In sector generation, SectorCountRange.X shifted from " + SectorCountRange.X + " to " + sectorCountMin + " to allow enough space for portals and keys");
			}
			int sectorCountMax = Mathf.Max(SectorCountRange.Y, minCountFilter);
			if (sectorCountMax != SectorCountRange.Y)
			{
				Debug.LogWarning("In sector generation, SectorCountRange.Y shifted from " + SectorCountRange.Y + " to " + sectorCountMax + " to allow enough space for portals and keys");
			}
			int sectorsToGenerate = Random.Range(sectorCountMin, sectorCountMax + 1);

			int cellPerSectorMinimalLimit = 3;
			if (this.FinalPortalCount == 1)
			{
				cellPerSectorMinimalLimit = 2;
			}
			int cellPerSectorMin = Mathf.Max(CellsPerSectorCount.X, cellPerSectorMinimalLimit);
			if (cellPerSectorMin != CellsPerSectorCount.X)
			{
				Debug.LogWarning("In sector generation, CellsPerSectorCount.X shifted from " + CellsPerSectorCount.X + " to " + cellPerSectorMinimalLimit + " to allow enough space for portals and keys");
			}
			int cellPerSectorMax = Mathf.Max(CellsPerSectorCount.Y, cellPerSectorMinimalLimit);
			if (cellPerSectorMax != CellsPerSectorCount.Y)
			{
				Debug.LogWarning("In sector generation, CellsPerSectorCount.Y shifted from " + CellsPerSectorCount.Y + " to " + cellPerSectorMinimalLimit + " to allow enough space for portals and keys");
			}

			for (int i = 0; i < sectorsToGenerate; i++)
			{
				Point2Int origin = null;

				if (i == 0 && FirstRandomSectorOriginIsCenter == true)
				{
					origin = Point2Int.Zero;

					gridPoints.Remove(origin);
				}
				else
				{
					// random position for the origin (must not have cells next to it)
					bool increasingLoop = false;

					while (increasingLoop == false)
					{
						// random grid index chosen
						int randomIndex = Random.Range(0, gridPoints.Count);
						origin = gridPoints[randomIndex];
						gridPoints.RemoveAt(randomIndex);

						// check if the grid index is already taken
						bool gridIndexTaken = GridCells.HasCell(origin);
						if (gridIndexTaken == true)
						{
							if (gridPoints.Count == 0)
							{
								break;
							}
						}
						else
						{
							// another check, this time look for neighbours
							bool cellsNextToOrigin = false;

							Point2Int[] originNeighbours = HexLibrary.GetRingCellIndices(origin, 1);
							for (int j = 0; j < originNeighbours.Length; j++)
							{
								Point2Int p = originNeighbours[j];
								if (GridCells.HasCell(p))
								{
									cellsNextToOrigin = true;
									break;
								}
							}

							if (cellsNextToOrigin == true)
							{
								// remove all the neighbour indices as they are considered taken
								for (int j = 0; j < originNeighbours.Length; j++)
								{
									gridPoints.Remove(originNeighbours[j]);
								}
							}
							else
							{
								increasingLoop = true;
								break;
							}

							if (gridPoints.Count == 0)
							{
								break;
							}
						}
					}

					if (increasingLoop == false)
					{
						Debug.LogWarning("No more suitable positions, break from the sector creation at " + Sectors.Count + " sectors out of requested " + SectorCountRange);
						break;
					}
				}

				// create each sector + the first cell
				List<GalaxyHexCell> thisSectorCells = new List<GalaxyHexCell>();

				// first one is the enter cell for the sector
				GalaxyHexCell enterCell = CreateCell(origin);
				thisSectorCells.Add(enterCell);
				GridCells.AddCell(enterCell);

				int cellCount = i < minCountFilter ? Random.Range(cellPerSectorMin, cellPerSectorMax + 1) - 1 : HexLibrary.RandomInclusive(CellsPerSectorCount) - 1;
				if (ForceStartingArrivalCellWithPortal == true)
				{
					if (StartingSectorIsPortalArrivalOnly == true)
					{
						if (i == 0)
						{
							cellCount = 0;
						}
					}
				}

				// create cells with this iteration's count variable
				for (int j = 0; j < cellCount; j++)
				{
					// random neighbour tile for the one already available
					Point2Int neighbourFreeTile = FindANoNeighbourTileNextTo(thisSectorCells, gridPointsSet);
					if (neighbourFreeTile == null)
					{
						Debug.LogWarning("No neighbour cell next to cells not found for sector [" + i + "] - found " + thisSectorCells.Count + " expected " + (cellCount + 1) + ", continuing to the next sector!");
					}
					else
					{
						GalaxyHexCell cell = CreateCell(neighbourFreeTile);
						thisSectorCells.Add(cell);
						GridCells.AddCell(cell);
					}
				}

				GalaxySector sec = CreateSector(thisSectorCells, enterCell);
				Sectors.Add(sec);
			}
		}

		for (int i = 0; i < Sectors.Count; i++)
		{
			Sectors[i].RecalculateBounds();
		}
	}

	private bool DoesCellHaveNeighbourCells(Point2Int id)
	{
		Point2Int[] neighbours = HexLibrary.GetRingCellIndices(id, 1);
		for (int i = 0; i < neighbours.Length; i++)
		{
			if (GridCells.HasCell(neighbours[i]))
			{
				return true;
			}
		}

		return false;
	}

	private bool IsFreeForTaking(Point2Int cellID)
	{
		if (GridCells.HasCell(cellID) == true || DoesCellHaveNeighbourCells(cellID) == true)
		{
			return false;
		}

		return true;
	}

	private Point2Int FindANoNeighbourTileNextTo(List<GalaxyHexCell> cells, HashSet<Point2Int> restrictList)
	{
		// list to store 
		List<Point2Int> validIndices = new List<Point2Int>();

		HashSet<Point2Int> cellsContentSet = new HashSet<Point2Int>();
		for (int i = 0; i < cells.Count; i++)
		{
			cellsContentSet.Add(cells[i].Id);
		}

		HashSet<Point2Int> restrictContentSet = new HashSet<Point2Int>();
		for (int i = 0; i < cells.Count; i++)
		{
			Point2Int[] cellIDS = HexLibrary.GetRingCellIndices(cells[i].Id, 1);

			for (int j = 0; j < cellIDS.Length; j++)
			{
				Point2Int neighbourID = cellIDS[j];
				if (restrictContentSet.Contains(neighbourID) == true)
				{
					continue;
				}

				restrictContentSet.Add(neighbourID);

				if (GridCells.HasCell(neighbourID) == false)
				{
					// now check if it is clean
					bool availableForTresspassing = true;

					// my restrict list
					if (restrictList != null && restrictList.Contains(neighbourID) == false)
					{
						availableForTresspassing = false;
					}
					else
					{
						Point2Int[] freeTilesNexToPotentialCell = HexLibrary.GetRingCellIndices(neighbourID, 1);
						for (int z = 0; z < freeTilesNexToPotentialCell.Length; z++)
						{
							Point2Int nextID = freeTilesNexToPotentialCell[z];
							if (GridCells.HasCell(nextID) == true && cellsContentSet.Contains(nextID) == false)
							{
								// someone unrelated is here too
								availableForTresspassing = false;
								break;
							}
						}

						if (availableForTresspassing == true)
						{
							validIndices.Add(neighbourID);
						}
					}
				}
			}
		}

		if (validIndices.Count > 0)
		{
			return validIndices[Random.Range(0, validIndices.Count)];
		}

		return null;
	}

	private Point2Int FindANoNeighbourTile(ref int startingRingIndexWithoutNeighbours)
	{
		int whileCounter = startingRingIndexWithoutNeighbours;
		Point2Int origin = null;
		while (true)
		{
			Point2Int[] newPossibleOrigins = HexLibrary.GetRingCellIndices(Point2Int.Zero, whileCounter);
			for (int i = 0; i < newPossibleOrigins.Length; i++)
			{
				Point2Int t = newPossibleOrigins[i];
				if (GridCells.HasCell(t) == false)
				{
					bool neighboursOccupied = false;
					Point2Int[] neighbourIDs = HexLibrary.GetRingCellIndices(t, 1);
					for (int j = 0; j < neighbourIDs.Length; j++)
					{
						Point2Int neighbourID = neighbourIDs[j];
						if (GridCells.HasCell(neighbourID))
						{
							neighboursOccupied = true;
							break;
						}
					}

					if (neighboursOccupied == false)
					{
						origin = t;
						break;
					}
				}
			}

			if (origin != null)
			{
				break;
			}

			startingRingIndexWithoutNeighbours = whileCounter;
			whileCounter++;
		}

		return origin;
	}

	private void ConnectCells()
	{
		for (int i = 0; i < GridCells.Cells.Count; i++)
		{
			GalaxyHexCell cell = GridCells.Cells[i];

			// first six are the tile positions right next to the current one
			Point2Int[] ids = HexLibrary.GetRingCellIndices(cell.Id, 1);
			for (int j = 0; j < ids.Length; j++)
			{
				Point2Int id = ids[j];
				if (GridCells.HasCell(id) == true)
				{
					cell.NeighbourCells.Add(GridCells.GetCell(id));
				}
			}

			// doubled cell ID gives the edge IDs, in the same ring order relative to the cell
			Point2Int[] edgeIDs = HexLibrary.GetRingCellIndices(cell.Id * 2, 1);
			for (int j = 0; j < edgeIDs.Length; j++)
			{
				Point2Int id = edgeIDs[j];
				if (GridEdges.HasCell(id) == false)
				{
					GalaxyHexEdge edge = CreateEdge(id, (HexSide)j);
					GridEdges.AddCell(edge);

					// from ID's halfing, we can know the two cell IDs of the edges
					edge.CalculateCellIDs();

					// then if they exist, it makes it a connection
					Point2Int first = edge.Cell1Id;
					if (GridCells.HasCell(first) == true)
					{
						edge.Cell1 = GridCells.GetCell(first);
					}
					first = edge.Cell2Id;
					if (GridCells.HasCell(first) == true)
					{
						edge.Cell2 = GridCells.GetCell(first);
					}
					edge.Transform.SetParent(edge.Cell1 == null ? edge.Cell2.MySector.transform : edge.Cell1.MySector.transform, true);

					cell.Edges.Add(edge);
				}
				else
				{
					cell.Edges.Add(GridEdges.GetCell(id));
				}
			}

			// vertex stuff - each vertex is shared by exactly three cells
			Point2Int[] cornerCellIds = HexLibrary.GetRingCellIndices(cell.Id, 1);
			Point2Int cellVertexId = HexLibrary.CellToVertexPoint2Int(cell.Id);
			Point2Int[] vertexIds = HexLibrary.GetRingCellIndices(cellVertexId, 1);

			for (int j = 0; j < vertexIds.Length; j++)
			{
				Point2Int id = vertexIds[j];
				if (GridVertices.HasCell(id) == false)
				{
					// managing triangles
					bool is0Degrees = j % 2 == 0;

					Vector3 position = cell.Id.CellToVertexPosition(j);

					Point2Int cell1Id, cell2Id, cell3Id;

					if (j == 0 || j == 1)
					{
						cell1Id = cell.Id;
						cell2Id = cornerCellIds[(j - 1 + cornerCellIds.Length) % cornerCellIds.Length];
						cell3Id = cornerCellIds[j];
					}
					else if (j == 2 || j == 3)
					{
						cell2Id = cell.Id;
						cell3Id = cornerCellIds[(j - 1 + cornerCellIds.Length) % cornerCellIds.Length];
						cell1Id = cornerCellIds[j];
					}
					else
					{
						cell3Id = cell.Id;
						cell1Id = cornerCellIds[(j - 1 + cornerCellIds.Length) % cornerCellIds.Length];
						cell2Id = cornerCellIds[j];
					}

					GalaxyHexVertex vertex = CreateVertex(id, position, is0Degrees, cell1Id, cell2Id, cell3Id);

					// creation of vertex
					GridVertices.AddCell(vertex);

					cell.Vertices.Add(vertex);
				}
				else
				{
					cell.Vertices.Add(GridVertices.GetCell(id));
				}
			}
		}
	}

	private void ConnectVerticesAndEdges()
	{
		// all vertices and edges are stored inside grid cells - use their cells to list all the edges
		for (int i = 0; i < GridCells.Cells.Count; i++)
		{
			GalaxyHexCell cell = GridCells.Cells[i];
			for (int j = 0; j < cell.Edges.Count; j++)
			{
				// loop through both
				GalaxyHexEdge edge = cell.Edges[j];
				GalaxyHexVertex vertex1 = cell.Vertices[j];
				GalaxyHexVertex vertex2 = cell.Vertices[(j + 1) % cell.Vertices.Count];

				if (j == 0)
				{
					vertex1.Edge2 = edge;
					vertex2.Edge3 = edge;

					vertex1.Edge2Id = edge.Id;
					vertex2.Edge3Id = edge.Id;
				}
				else if (j == 1)
				{
					vertex1.Edge2 = edge;
					vertex2.Edge1 = edge;

					vertex1.Edge2Id = edge.Id;
					vertex2.Edge1Id = edge.Id;
				}
				else if (j == 2)
				{
					vertex1.Edge3 = edge;
					vertex2.Edge1 = edge;

					vertex1.Edge3Id = edge.Id;
					vertex2.Edge1Id = edge.Id;
				}
				else if (j == 3)
				{
					vertex1.Edge3 = edge;
					vertex2.Edge2 = edge;

					vertex1.Edge3Id = edge.Id;
					vertex2.Edge2Id = edge.Id;
				}
				else if (j == 4)
				{
					vertex1.Edge1 = edge;
					vertex2.Edge2 = edge;

					vertex1.Edge1Id = edge.Id;
					vertex2.Edge2Id = edge.Id;
				}
				else
				{
					vertex1.Edge1 = edge;
					vertex2.Edge3 = edge;

					vertex1.Edge1Id = edge.Id;
					vertex2.Edge3Id = edge.Id;
				}

				// set the edge vertices - sort by point id - ascending - x then y
				Point2Int id1 = vertex1.Id;
				Point2Int id2 = vertex2.Id;

				bool sorted = id1.X < id2.X;

				if (sorted == false)
				{
					if (id1.X == id2.X)
					{
						sorted = id1.Y < id2.Y;
					}
				}

				if (sorted == false)
				{
					GalaxyHexVertex temp = vertex1;
					vertex1 = vertex2;
					vertex2 = temp;
				}

				edge.Vertex1 = vertex1;
				edge.Vertex2 = vertex2;

				edge.CalculateFlags();
			}
		}

		for (int i = 0; i < GridVertices.Cells.Count; i++)
		{
			GridVertices.Cells[i].CalculateFlags();
		}
	}

	private void PassAllGridDataForNonGeneration()
	{
		for (int i = 0; i < Sectors.Count; i++)
		{
			GalaxySector sector = Sectors[i];

			if (sector.CustomSectorDefinitionData != null)
			{
				if (sector.CustomSectorDefinitionData.GenerateNonCentralContent == false)
				{
					for (int j = 0; j < sector.Cells.Count; j++)
					{
						GalaxyHexCell cell = sector.Cells[j];

						for (int k = 0; k < cell.Edges.Count; k++)
						{
							cell.Edges[k].AllowSituation = false;
						}
						for (int k = 0; k < cell.Vertices.Count; k++)
						{
							cell.Vertices[k].AllowSituation = false;
						}
					}
				}
			}
		}
	}
	#endregion

	#region clearData
	public void ClearGridData()
	{
		GridCells.ClearData();
		GridEdges.ClearData();
		GridVertices.ClearData();
		Sectors.Clear();

		if (_myTransform == null)
		{
			_myTransform = transform;
		}
		int count = _myTransform.childCount;
		for (int i = count - 1; i >= 0; i--)
		{
			Transform t = _myTransform.GetChild(i);
			if (t.CompareTag("GalaxyHexGridGeneration") == false)
			{
				DestroyImmediate(t.gameObject);
			}
		}
	}

	public List<int> FilterSituationIndicesByImplicitSizeValidity(List<int> source)
	{
		if (source.Count == 0)
		{
			Debug.LogWarning("Source list is empty");
			return new List<int>();
		}

		List<int> result = new List<int>();

		for (int i = 0; i < source.Count; i++)
		{
			int indice = source[i];
			if (GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.IsSituationValid(indice) == true)
			{
				result.Add(indice);
			}
			else
			{
				Debug.LogWarning("Situation at index " + indice + " named " + GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[indice].SceneName + " has invalid size - use validity check in SceneSituationDataManager", GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[indice]);
			}
		}

		// no valid situations - fall back to the source list
		if (result.Count == 0)
		{
			SituationData d = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[source[0]];
			Debug.LogWarning("\t-> No situations with valid size, returning source list for content type = " + d.ContentType + ", gameplay type = " + d.GameplayContentType);
			return source;
		}

		return result;
	}
	#endregion

	#region situation map
	private void GenerateCentralSituationsData()
	{
		List<GalaxyHexCell> cells = GridCells.Cells;
		int countOfCells = cells.Count;
		HashSet<Point2Int> centerOccupiedHexes = new HashSet<Point2Int>();

		// sectors whose arrival cell already holds a portal
		HashSet<int> sectorsWithSpecialCellContent = new HashSet<int>();

		int definedPortalssCount = 0;

		if (ForceStartingArrivalCellWithPortal == true)
		{
			definedPortalssCount = 1;
		}

		if (FinalPortalCount > Sectors.Count)
		{
			Debug.LogError("FinalPortalCount limited to sector count!");
			FinalPortalCount = Sectors.Count;
		}

		List<int> arrivalSituationIndices = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfContentTypeSituations(SituationGameplayContentType.Arrival);
		if (UseSizeFiltering == true)
		{
			arrivalSituationIndices = FilterSituationIndicesByImplicitSizeValidity(arrivalSituationIndices);
		}

		// shuffling algorythm to prevent same indices two in a row
		List<int> arrivalSituationIDsRandomHopper = new List<int>(arrivalSituationIndices);

		List<int> arrivalPortalSituationIndices = new List<int>();
		if (ForceStartingArrivalCellWithPortal == true || UseArrivalPortalSituations == true)
		{
			arrivalPortalSituationIndices.AddRange(GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfContentTypeSituations(SituationGameplayContentType.PortalAndArrival));
			if (UseSizeFiltering == true)
			{
				arrivalPortalSituationIndices = FilterSituationIndicesByImplicitSizeValidity(arrivalPortalSituationIndices);
			}
		}

		List<int> arrivalPortalSituationIndicesRandomHopper = new List<int>(arrivalPortalSituationIndices);

		// select the exact collection of arrival situation scenes to use, arrival portals only when not forced at the start
		List<int> allArrivalSituationIndices = new List<int>();
		allArrivalSituationIndices.AddRange(arrivalSituationIndices);
		if (ForceStartingArrivalCellWithPortal == false)
		{
			allArrivalSituationIndices.AddRange(arrivalPortalSituationIndices);
		}

		List<int> arrivalCommonSituationIDsRandomHopper = new List<int>(allArrivalSituationIndices);

		// split arrival situations to ambush and non ambush ones
		List<int> ambushSituationIndices = new List<int>();
		List<int> nonAmbushSituationIndices = new List<int>();
		for (int i = 0; i < arrivalSituationIndices.Count; i++)
		{
			if (GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[arrivalSituationIndices[i]].UseAsAmbush == true)
			{
				ambushSituationIndices.Add(arrivalSituationIndices[i]);
			}
			else
			{
				nonAmbushSituationIndices.Add(arrivalSituationIndices[i]);
			}
		}

		List<int> ambushSituationIndicesFull = new List<int>(ambushSituationIndices);

		for (int i = 0; i < Sectors.Count; i++)
		{
			GalaxySector sector = Sectors[i];

			// custom sector definitions are handled separately
			if (sector.CustomSectorDefinitionData != null)
			{
				continue;
			}

			int distinctIndex = -1;
			int totalArrivalSituationsRandIndex = -1;

			bool useDifferentSituationPool = false;
			bool useIndices = false;
			bool useAmbushSituationPool = false;

			if (sector.Cells.Count == 1)
			{
				// single cell sector - always ambush
				if (ambushSituationIndices.Count > 0)
				{
					useAmbushSituationPool = true;

					distinctIndex = Random.Range(0, ambushSituationIndices.Count);
					totalArrivalSituationsRandIndex = ambushSituationIndices[distinctIndex];

					useIndices = true;
				}
				else
				{
					Debug.LogError("Warning: No ambush arrival scenes defined, pooling from all the arrival scenes");
				}
			}

			if (useIndices == false)
			{
				// portals are still missing - use the pool including the arrival portals
				if (definedPortalssCount < FinalPortalCount)
				{
					distinctIndex = Random.Range(0, arrivalCommonSituationIDsRandomHopper.Count);
					totalArrivalSituationsRandIndex = arrivalCommonSituationIDsRandomHopper[distinctIndex];

					useDifferentSituationPool = false;
				}
				else
				{
					distinctIndex = Random.Range(0, arrivalSituationIDsRandomHopper.Count);
					totalArrivalSituationsRandIndex = arrivalSituationIDsRandomHopper[distinctIndex];

					useDifferentSituationPool = true;
				}
			}

			sector.ArriveCell.CentralSituationIndex = totalArrivalSituationsRandIndex;

			sector.ArriveCell.DiscoverState = HexTileDiscoverStateType.DiscoveredKnown;

			bool isPortalArrivalGameplayInner = arrivalSituationIndices.Contains(totalArrivalSituationsRandIndex);
			sector.ArriveCell.ContentType = isPortalArrivalGameplayInner ? SituationGameplayContentType.Arrival : SituationGameplayContentType.PortalAndArrival;
			if (isPortalArrivalGameplayInner == false)
			{
				definedPortalssCount++;

				sectorsWithSpecialCellContent.Add(i);
			}

			centerOccupiedHexes.Add(sector.ArriveCell.Id);

			if (ForceCountedSituationDrafting == true)
			{
				if (useAmbushSituationPool == true)
				{
					if (ambushSituationIndicesFull.Count > 1)
					{
						ambushSituationIndices.RemoveAt(distinctIndex);
						if (ambushSituationIndices.Count == 0)
						{
							ambushSituationIndices.AddRange(ambushSituationIndicesFull);
						}
					}
				}
				else if (useDifferentSituationPool == true)
				{
					if (arrivalSituationIndices.Count > 1)
					{
						arrivalSituationIDsRandomHopper.RemoveAt(distinctIndex);
						if (arrivalSituationIDsRandomHopper.Count == 0)
						{
							arrivalSituationIDsRandomHopper.AddRange(arrivalSituationIndices);
						}
					}
				}
				else if (allArrivalSituationIndices.Count > 1)
				{
					arrivalCommonSituationIDsRandomHopper.RemoveAt(distinctIndex);
					if (arrivalCommonSituationIDsRandomHopper.Count == 0)
					{
						arrivalCommonSituationIDsRandomHopper.AddRange(allArrivalSituationIndices);
					}
				}
			}
		}

		List<int> portalSituationIndices = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfContentTypeSituations(SituationGameplayContentType.Portal);
		if (UseSizeFiltering == true)
		{
			portalSituationIndices = FilterSituationIndicesByImplicitSizeValidity(portalSituationIndices);
		}

		List<int> portalCommonSituationIndices = new List<int>();
		portalCommonSituationIndices.AddRange(portalSituationIndices);
		if (ForceStartingArrivalCellWithPortal == false)
		{
			portalCommonSituationIndices.AddRange(arrivalPortalSituationIndices);
		}

		List<int> portalCommonSituationIndicesRandomHopper = new List<int>(portalCommonSituationIndices);

		// sectors without a portal yet, candidates for the remaining portals
		List<int> portalSectorIndices = new List<int>();
		for (int i = 0; i < Sectors.Count; i++)
		{
			if (Sectors[i].CustomSectorDefinitionData != null)
			{
				continue;
			}

			if (sectorsWithSpecialCellContent.Contains(i) == false)
			{
				portalSectorIndices.Add(i);
			}
		}

		if (portalSectorIndices.Count <= 0)
		{
			Debug.LogWarning("GenerationWarning: Portals: No sector portal indices - no portals will be placed randomly");
		}
		else
		{
			while (definedPortalssCount < FinalPortalCount)
			{
				// one portal per sector
				int index = Random.Range(0, portalSectorIndices.Count);
				int sectorIndex = portalSectorIndices[index];
				portalSectorIndices.RemoveAt(index);
				GalaxySector sector = Sectors[sectorIndex];

				// finding a cell without content
				List<GalaxyHexCell> availableCells = new List<GalaxyHexCell>();
				for (int i = 0; i < sector.Cells.Count; i++)
				{
					GalaxyHexCell cell = sector.Cells[i];
					if (centerOccupiedHexes.Contains(cell.Id) == false)
					{
						availableCells.Add(cell);
					}
				}
				if (availableCells.Count > 0)
				{
					GalaxyHexCell pickCell = availableCells[Random.Range(0, availableCells.Count)];

					int index2 = Random.Range(0, portalCommonSituationIndicesRandomHopper.Count);
					int randIndex2 = portalCommonSituationIndicesRandomHopper[index2];
					pickCell.CentralSituationIndex = randIndex2;

					if (ForceCountedSituationDrafting == true && portalCommonSituationIndices.Count > 1)
					{
						portalCommonSituationIndicesRandomHopper.RemoveAt(index2);
						if (portalCommonSituationIndicesRandomHopper.Count == 0)
						{
							portalCommonSituationIndicesRandomHopper.AddRange(portalCommonSituationIndices);
						}
					}

					pickCell.ContentType = SituationGameplayContentType.Portal;

					centerOccupiedHexes.Add(pickCell.Id);

					definedPortalssCount++;
				}

				if (portalSectorIndices.Count == 0)
				{
					Debug.LogWarning("Generation break on set portal count " + definedPortalssCount + " out of portal count " + FinalPortalCount);
					break;
				}
			}
		}

		// next, key
		List<int> keySituationIndices = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfContentTypeSituations(SituationGameplayContentType.Key);
		if (UseSizeFiltering == true && keySituationIndices.Count > 0)
		{
			keySituationIndices = FilterSituationIndicesByImplicitSizeValidity(keySituationIndices);
		}

		List<int> keyOrItemSituationIndices = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfContentTypeSituations(SituationGameplayContentType.KeyOrItem);
		if (UseSizeFiltering == true && keyOrItemSituationIndices.Count > 0)
		{
			keyOrItemSituationIndices = FilterSituationIndicesByImplicitSizeValidity(keyOrItemSituationIndices);
		}

		List<int> keyCommonSituationIndices = new List<int>();
		keyCommonSituationIndices.AddRange(keySituationIndices);
		keyCommonSituationIndices.AddRange(keyOrItemSituationIndices);

		List<int> keyCommonSituationIndicesRandomHopper = new List<int>(keyCommonSituationIndices);

		// sectors which already got a key or an item
		HashSet<int> sectorsWithKeys = new HashSet<int>();

		// only non custom sectors are available for keys
		List<int> keySectorIndices = new List<int>();
		for (int i = 0; i < Sectors.Count; i++)
		{
			if (Sectors[i].CustomSectorDefinitionData != null)
			{
				continue;
			}

			keySectorIndices.Add(i);
		}

		if (keySectorIndices.Count > 0)
		{
			List<int> keySectorIndicesRandomHopper = new List<int>(keySectorIndices);
			int count = 0;
			while (count < FinalKeyCount)
			{
				int index = Random.Range(0, keySectorIndicesRandomHopper.Count);
				int sectorIndex = keySectorIndicesRandomHopper[index];
				keySectorIndicesRandomHopper.RemoveAt(index);

				if (keySectorIndicesRandomHopper.Count == 0)
				{
					keySectorIndicesRandomHopper.AddRange(keySectorIndices);
				}

				GalaxySector r = Sectors[sectorIndex];

				List<GalaxyHexCell> availableCells = new List<GalaxyHexCell>();

				for (int z = 0; z < r.Cells.Count; z++)
				{
					GalaxyHexCell cell = r.Cells[z];

					if (centerOccupiedHexes.Contains(cell.Id) == false)
					{
						availableCells.Add(cell);
					}
				}

				if (availableCells.Count > 0)
				{
					GalaxyHexCell cell = availableCells[Random.Range(0, availableCells.Count)];

					int rand = Random.Range(0, keyCommonSituationIndicesRandomHopper.Count);
					int index2 = keyCommonSituationIndicesRandomHopper[rand];
					cell.CentralSituationIndex = index2;

					if (ForceCountedSituationDrafting == true && keyCommonSituationIndices.Count > 1)
					{
						keyCommonSituationIndicesRandomHopper.RemoveAt(rand);
						if (keyCommonSituationIndicesRandomHopper.Count == 0)
						{
							keyCommonSituationIndicesRandomHopper.AddRange(keyCommonSituationIndices);
						}
					}

					cell.ContentType = SituationGameplayContentType.Key;

					centerOccupiedHexes.Add(cell.Id);
					sectorsWithKeys.Add(cell.MySector.ID);
					count++;
				}

				if (countOfCells == centerOccupiedHexes.Count)
				{
					Debug.LogWarning("All cells are filled with content, no more place for keys, breaking. Current key count = " + count);
					break;
				}
			}
		}
		else
		{
			Debug.LogWarning("Enforcing key count prevented");
		}

		//Shop
		bool createShop = false;
		if (Random.value < ShopChance)
		{
			createShop = true;
		}
		else if (ShopOccurenceForcedPerBiomes <= 1)
		{
			createShop = true;
		}
		else
		{
			// force the shop when none of the previous biomes had one
			List<GalaxyProgressData> currentBiomes = GalaxyProgressRuntimeManager.Instance.GalaxyProgressData;
			if (currentBiomes.Count > ShopOccurenceForcedPerBiomes)
			{
				bool shopFoundInPrevious = false;
				for (int i = currentBiomes.Count - 2; i >= currentBiomes.Count - 1 - ShopOccurenceForcedPerBiomes; i--)
				{
					if (currentBiomes[i].HadShop == true)
					{
						shopFoundInPrevious = true;
						break;
					}
				}

				if (shopFoundInPrevious == false)
				{
					createShop = true;
				}
			}
		}

		if (createShop == true)
		{
			GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.HadShop = true;

			List<int> allowedSituationShopList = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfContentTypeSituations(SituationGameplayContentType.Shop);
			if (UseSizeFiltering == true)
			{
				allowedSituationShopList = FilterSituationIndicesByImplicitSizeValidity(allowedSituationShopList);
			}

			List<int> allowedSituationShopListRandomHopper = new List<int>(allowedSituationShopList);

			// fill the free array with the hex cell indices without content
			List<int> freeHexIndices = new List<int>();
			for (int i = 0; i < countOfCells; i++)
			{
				GalaxyHexCell cell = cells[i];
				if (centerOccupiedHexes.Contains(cell.Id) == false)
				{
					// disallow custom sectors for the shop
					if (cell.MySector.CustomSectorDefinitionData == null)
					{
						freeHexIndices.Add(i);
					}
				}
			}

			int shopCount = 1;
			for (int i = 0; i < shopCount; i++)
			{
				if (freeHexIndices.Count == 0)
				{
					Debug.LogWarning("GenerationWarning: Shop: No more free cells for shop", gameObject);
					break;
				}

				int index = Random.Range(0, freeHexIndices.Count);
				GalaxyHexCell freeCell = cells[freeHexIndices[index]];
				freeHexIndices.RemoveAt(index);

				int index2 = Random.Range(0, allowedSituationShopListRandomHopper.Count);
				int allowedSituationShopIndice = allowedSituationShopListRandomHopper[index2];
				freeCell.CentralSituationIndex = allowedSituationShopIndice;

				freeCell.ContentType = SituationGameplayContentType.Shop;

				centerOccupiedHexes.Add(freeCell.Id);

				if (ForceCountedSituationDrafting == true)
				{
					if (allowedSituationShopList.Count > 1)
					{
						allowedSituationShopListRandomHopper.RemoveAt(index2);
						if (allowedSituationShopListRandomHopper.Count == 0)
						{
							allowedSituationShopListRandomHopper.AddRange(allowedSituationShopList);
						}
					}
				}
			}

			freeHexIndices.Clear();
		}
		else
		{
			Debug.LogWarning("No shop in this galaxy");
		}

		List<int> noneSituationIndices = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfContentTypeSituations(SituationGameplayContentType.None);
		if (UseSizeFiltering == true)
		{
			noneSituationIndices = FilterSituationIndicesByImplicitSizeValidity(noneSituationIndices);
		}

		List<int> itemSituationIndices = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfContentTypeSituations(SituationGameplayContentType.Item);
		if (UseSizeFiltering == true)
		{
			itemSituationIndices = FilterSituationIndicesByImplicitSizeValidity(itemSituationIndices);
		}

		List<int> itemCommonSituationIndices = new List<int>();
		itemCommonSituationIndices.AddRange(keyOrItemSituationIndices);
		itemCommonSituationIndices.AddRange(itemSituationIndices);

		List<int> itemCommonSituationIndicesRandomHopper = new List<int>(itemCommonSituationIndices);

		List<int> combinedValidSet = new List<int>();
		combinedValidSet.AddRange(keyOrItemSituationIndices);
		combinedValidSet.AddRange(noneSituationIndices);
		combinedValidSet.AddRange(itemSituationIndices);

		List<int> combinedValidSetRandomHopper = new List<int>(combinedValidSet);

		List<int> combinedValidSetWithoutItems = new List<int>();
		combinedValidSetWithoutItems.AddRange(noneSituationIndices);

		List<int> combinedValidSetWithoutItemsRandomHopper = new List<int>(combinedValidSetWithoutItems);

		// remaining non custom cells - one item per sector without key, the rest without items
		for (int i = countOfCells - 1; i >= 0; i--)
		{
			GalaxyHexCell cell = cells[i];
			if (centerOccupiedHexes.Contains(cell.Id) == false && cell.MySector.CustomSectorDefinitionData == null)
			{
				centerOccupiedHexes.Add(cell.Id);

				if (sectorsWithKeys.Contains(cell.MySector.ID) == true)
				{
					int randIndex = Random.Range(0, combinedValidSetWithoutItemsRandomHopper.Count);
					int situationIndex = combinedValidSetWithoutItemsRandomHopper[randIndex];
					cell.CentralSituationIndex = situationIndex;

					SituationData data = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[situationIndex];
					if (data.GameplayContentType == SituationGameplayContentType.KeyOrItem)
					{
						cell.ContentType = SituationGameplayContentType.Item;
					}
					else
					{
						cell.ContentType = data.GameplayContentType;
					}

					if (ForceCountedSituationDrafting == true && combinedValidSetWithoutItems.Count > 1)
					{
						combinedValidSetWithoutItemsRandomHopper.RemoveAt(randIndex);
						if (combinedValidSetWithoutItemsRandomHopper.Count == 0)
						{
							combinedValidSetWithoutItemsRandomHopper.AddRange(combinedValidSetWithoutItems);
						}
					}
				}
				else
				{
					sectorsWithKeys.Add(cell.MySector.ID);

					int randIndex = Random.Range(0, itemCommonSituationIndicesRandomHopper.Count);
					int situationIndex = itemCommonSituationIndicesRandomHopper[randIndex];
					cell.CentralSituationIndex = situationIndex;

					SituationData data = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[situationIndex];
					if (data.GameplayContentType == SituationGameplayContentType.KeyOrItem)
					{
						cell.ContentType = SituationGameplayContentType.Item;
					}
					else
					{
						cell.ContentType = data.GameplayContentType;
					}

					if (ForceCountedSituationDrafting == true && itemCommonSituationIndices.Count > 1)
					{
						itemCommonSituationIndicesRandomHopper.RemoveAt(randIndex);
						if (itemCommonSituationIndicesRandomHopper.Count == 0)
						{
							itemCommonSituationIndicesRandomHopper.AddRange(itemCommonSituationIndices);
						}
					}
				}
			}
		}

		// force override - starting arrival cell is an arrival portal
		if (ForceStartingArrivalCellWithPortal == true)
		{
			GalaxySector sector = StartingSectorGet;
			GalaxyHexCell arriveCell = sector.ArriveCell;

			arriveCell.ContentType = SituationGameplayContentType.PortalAndArrival;
			arriveCell.CentralSituationIndex = arrivalPortalSituationIndices[Random.Range(0, arrivalPortalSituationIndices.Count)];
		}
		else
		{
			List<int> validSectorIndicesList = new List<int>();
			for (int i = 0; i < Sectors.Count; i++)
			{
				GalaxySector sec = Sectors[i];
				if (sec.CustomSectorDefinitionData == null)
				{
					validSectorIndicesList.Add(i);
				}
				else
				{
					// player initial location
					if (sec.CustomSectorDefinitionData.CanBeStartingSector == true)
					{
						validSectorIndicesList.Add(i);
					}
				}
			}

			StartingSectorIndex = validSectorIndicesList[Random.Range(0, validSectorIndicesList.Count)];

			// replace an ambush situation of the starting arrival cell
			if (ForceStartingCellNonAmbush == true)
			{
				GalaxyHexCell startingArrivalCell = Sectors[StartingSectorIndex].ArriveCell;
				if (ambushSituationIndicesFull.Contains(startingArrivalCell.CentralSituationIndex) == true)
				{
					if (nonAmbushSituationIndices.Count > 0)
					{
						startingArrivalCell.CentralSituationIndex = nonAmbushSituationIndices[Random.Range(0, nonAmbushSituationIndices.Count)];
					}
					else
					{
						Debug.LogWarning("There are no NonAmbush NonPortal arrival situations for the current galaxy biome \"" + GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID + "\"");
					}
				}
			}
		}

		GalaxyBiomeSceneSituationData datas = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData;

		// custom sectors
		for (int i = 0; i < Sectors.Count; i++)
		{
			GalaxySector sector = Sectors[i];

			if (sector.CustomSectorDefinitionData != null)
			{
				sector.ArriveCell.DiscoverState = HexTileDiscoverStateType.DiscoveredKnown;

				for (int j = 0; j < sector.Cells.Count; j++)
				{
					GalaxyHexCell cell = sector.Cells[j];

					if (cell.CustomCellDefinitionData.ForceEmptyCell == true)
					{
						if (cell.CustomCellDefinitionData.ForceCellContentType == true)
						{
							cell.ContentType = cell.CustomCellDefinitionData.ForcedContentType;
						}
					}
					else
					{
						List<SituationData> forcedSituationList = cell.CustomCellDefinitionData.ForcedSituationDataList;
						if (forcedSituationList.Count > 0)
						{
							SituationData data = forcedSituationList[forcedSituationList.RandomIndex()];

							cell.ContentType = data.GameplayContentType;
							if (cell.ContentType == SituationGameplayContentType.KeyOrItem)
							{
								cell.ContentType = SituationGameplayContentType.Item;
							}

							cell.CentralSituationIndex = datas.GetIndexOfSituationData(data);
						}
						else
						{
							List<SituationGameplayContentType> allowedContentList = cell.CustomCellDefinitionData.AllowedSituationGameplayContentTypeList;
							cell.ContentType = allowedContentList[allowedContentList.RandomIndex()];

							if (cell.ContentType == SituationGameplayContentType.KeyOrItem)
							{
								cell.ContentType = SituationGameplayContentType.Item;
							}

							if (cell.ContentType == SituationGameplayContentType.PortalAndArrival)
							{
								int totalArrivalSituationsRandIndex = -1;
								int distinctIndex = -1;

								distinctIndex = Random.Range(0, arrivalPortalSituationIndicesRandomHopper.Count);
								totalArrivalSituationsRandIndex = arrivalPortalSituationIndicesRandomHopper[distinctIndex];

								cell.CentralSituationIndex = totalArrivalSituationsRandIndex;

								sector.ArriveCell.ContentType = SituationGameplayContentType.PortalAndArrival;

								if (ForceCountedSituationDrafting == true && arrivalPortalSituationIndices.Count > 1)
								{
									arrivalPortalSituationIndicesRandomHopper.RemoveAt(distinctIndex);
									if (arrivalPortalSituationIndicesRandomHopper.Count == 0)
									{
										arrivalPortalSituationIndicesRandomHopper.AddRange(arrivalPortalSituationIndices);
									}
								}
							}
							else if (cell.ContentType == SituationGameplayContentType.Arrival)
							{
								int totalArrivalSituationsRandIndex = -1;
								int distinctIndex = -1;

								bool useAmbushSituationPool = false;

								if (sector.Cells.Count == 1)
								{
									// single cell sector - always ambush
									if (ambushSituationIndices.Count > 0)
									{
										useAmbushSituationPool = true;

										distinctIndex = Random.Range(0, ambushSituationIndices.Count);
										totalArrivalSituationsRandIndex = ambushSituationIndices[distinctIndex];
									}
									else
									{
										Debug.LogError("Warning: No ambush arrival scenes defined, pooling from all the arrival scenes");
										distinctIndex = Random.Range(0, arrivalSituationIDsRandomHopper.Count);
										totalArrivalSituationsRandIndex = arrivalSituationIDsRandomHopper[distinctIndex];
									}
								}
								else
								{
									distinctIndex = Random.Range(0, arrivalSituationIDsRandomHopper.Count);
									totalArrivalSituationsRandIndex = arrivalSituationIDsRandomHopper[distinctIndex];
								}
								cell.CentralSituationIndex = totalArrivalSituationsRandIndex;

								sector.ArriveCell.ContentType = SituationGameplayContentType.Arrival;

								if (ForceCountedSituationDrafting == true)
								{
									if (useAmbushSituationPool == true)
									{
										if (ambushSituationIndicesFull.Count > 1)
										{
											ambushSituationIndices.RemoveAt(distinctIndex);
											if (ambushSituationIndices.Count == 0)
											{
												ambushSituationIndices.AddRange(ambushSituationIndicesFull);
											}
										}
									}
									else if (arrivalSituationIndices.Count > 1)
									{
										arrivalSituationIDsRandomHopper.RemoveAt(distinctIndex);
										if (arrivalSituationIDsRandomHopper.Count == 0)
										{
											arrivalSituationIDsRandomHopper.AddRange(arrivalSituationIndices);
										}
									}
								}
							}
							else if (cell.ContentType == SituationGameplayContentType.Portal)
							{
								int totalPortalSituationsRandIndex = Random.Range(0, portalCommonSituationIndicesRandomHopper.Count);
								int commonIndex = portalCommonSituationIndicesRandomHopper[totalPortalSituationsRandIndex];
								cell.CentralSituationIndex = commonIndex;

								if (ForceCountedSituationDrafting == true && portalCommonSituationIndices.Count > 1)
								{
									portalCommonSituationIndicesRandomHopper.RemoveAt(totalPortalSituationsRandIndex);
									if (portalCommonSituationIndicesRandomHopper.Count == 0)
									{
										portalCommonSituationIndicesRandomHopper.AddRange(portalCommonSituationIndices);
									}
								}
							}
							else if (cell.ContentType == SituationGameplayContentType.Key)
							{
								int totalKeySituationsRandIndex = Random.Range(0, keyCommonSituationIndicesRandomHopper.Count);
								int commonIndex = keyCommonSituationIndicesRandomHopper[totalKeySituationsRandIndex];
								cell.CentralSituationIndex = commonIndex;

								if (ForceCountedSituationDrafting == true && keyCommonSituationIndices.Count > 1)
								{
									keyCommonSituationIndicesRandomHopper.RemoveAt(totalKeySituationsRandIndex);
									if (keyCommonSituationIndicesRandomHopper.Count == 0)
									{
										keyCommonSituationIndicesRandomHopper.AddRange(keyCommonSituationIndices);
									}
								}
							}
							else if (cell.ContentType == SituationGameplayContentType.Item)
							{
								int totalItemSituationsRandIndex = Random.Range(0, itemCommonSituationIndicesRandomHopper.Count);
								int commonIndex = itemCommonSituationIndicesRandomHopper[totalItemSituationsRandIndex];
								cell.CentralSituationIndex = commonIndex;

								if (ForceCountedSituationDrafting == true && itemCommonSituationIndices.Count > 1)
								{
									itemCommonSituationIndicesRandomHopper.RemoveAt(totalItemSituationsRandIndex);
									if (itemCommonSituationIndicesRandomHopper.Count == 0)
									{
										itemCommonSituationIndicesRandomHopper.AddRange(itemCommonSituationIndices);
									}
								}
							}
							else
							{
								if (cell.ContentType != SituationGameplayContentType.None)
								{
									Debug.LogError("Unhandled content type \"" + cell.ContentType + "\" setting to none");
									cell.ContentType = SituationGameplayContentType.None;
								}

								int combinedRandIndex = Random.Range(0, combinedValidSetRandomHopper.Count);
								int randomCombinedIndice = combinedValidSetRandomHopper[combinedRandIndex];
								cell.CentralSituationIndex = randomCombinedIndice;

								if (ForceCountedSituationDrafting == true && combinedValidSet.Count > 1)
								{
									combinedValidSetRandomHopper.RemoveAt(combinedRandIndex);
									if (combinedValidSetRandomHopper.Count == 0)
									{
										combinedValidSetRandomHopper.AddRange(combinedValidSet);
									}
								}
							}
						}

						// custom content type force override
						if (cell.CustomCellDefinitionData.ForceCellContentType == true)
						{
							cell.ContentType = cell.CustomCellDefinitionData.ForcedContentType;
						}
					}
				}
			}
		}
	}

	private void GenerateVertexSituationsData()
	{
		List<GalaxyHexVertex> vertices = GridVertices.Cells;
		int verticesCount = vertices.Count;

		List<int> vertex3IDs = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfPositionTypeSituations(SituationContentType.Vertex3);
		List<int> vertex3InnerIDs = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfPositionTypeSituations(SituationContentType.Vertex3Inner);
		List<int> vertex2IDs = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfPositionTypeSituations(SituationContentType.Vertex2);
		if (UseSizeFiltering == true)
		{
			vertex3IDs = FilterSituationIndicesByImplicitSizeValidity(vertex3IDs);
			vertex3InnerIDs = FilterSituationIndicesByImplicitSizeValidity(vertex3InnerIDs);
			vertex2IDs = FilterSituationIndicesByImplicitSizeValidity(vertex2IDs);
		}

		// inner vertices can use the outer vertex situations too
		vertex3InnerIDs.AddRange(vertex3IDs);

		// shuffling algorythm
		List<int> vertex3IDSRandomHopper = new List<int>(vertex3IDs);
		List<int> vertex3InnerIDsRandomHopper = new List<int>(vertex3InnerIDs);
		List<int> vertex2IDsRandomHopper = new List<int>(vertex2IDs);

		for (int i = 0; i < verticesCount; i++)
		{
			GalaxyHexVertex vertex = vertices[i];

			if (vertex.AllowSituation == false)
			{
				continue;
			}

			if (vertex.HasThreeEdges == true)
			{
				if (vertex.HasThreeCells == true)
				{
					int rand = Random.Range(0, vertex3InnerIDsRandomHopper.Count);
					vertex.VertexSituationIndex = vertex3InnerIDsRandomHopper[rand];

					if (ForceCountedSituationDrafting == true)
					{
						if (vertex3InnerIDs.Count > 1)
						{
							vertex3InnerIDsRandomHopper.RemoveAt(rand);
							if (vertex3InnerIDsRandomHopper.Count == 0)
							{
								vertex3InnerIDsRandomHopper.AddRange(vertex3InnerIDs);
							}
						}
					}
				}
				else
				{
					int rand = Random.Range(0, vertex3IDSRandomHopper.Count);
					vertex.VertexSituationIndex = vertex3IDSRandomHopper[rand];

					if (ForceCountedSituationDrafting == true)
					{
						if (vertex3IDs.Count > 1)
						{
							vertex3IDSRandomHopper.RemoveAt(rand);
							if (vertex3IDSRandomHopper.Count == 0)
							{
								vertex3IDSRandomHopper.AddRange(vertex3IDs);
							}
						}
					}
				}
			}
			else
			{
				int rand = Random.Range(0, vertex2IDsRandomHopper.Count);
				vertex.VertexSituationIndex = vertex2IDsRandomHopper[rand];

				if (ForceCountedSituationDrafting == true)
				{
					if (vertex2IDs.Count > 1)
					{
						vertex2IDsRandomHopper.RemoveAt(rand);
						if (vertex2IDsRandomHopper.Count == 0)
						{
							vertex2IDsRandomHopper.AddRange(vertex2IDs);
						}
					}
				}
			}
		}
	}

	private void GenerateEdgeSituationData()
	{
		List<GalaxyHexEdge> edges = GridEdges.Cells;
		int edgesCount = edges.Count;

		List<int> corridorIDs = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfPositionTypeSituations(SituationContentType.Corridor);
		List<int> edgeIDs = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfPositionTypeSituations(SituationContentType.Edge);
		if (UseSizeFiltering == true)
		{
			corridorIDs = FilterSituationIndicesByImplicitSizeValidity(corridorIDs);
			edgeIDs = FilterSituationIndicesByImplicitSizeValidity(edgeIDs);
		}

		// shuffling algorythm
		List<int> corridorIDsRandomHopper = new List<int>(corridorIDs);
		List<int> edgeIDsRandomHopper = new List<int>(edgeIDs);

		for (int i = 0; i < edgesCount; i++)
		{
			GalaxyHexEdge edge = edges[i];

			if (edge.AllowSituation == false)
			{
				continue;
			}

			if (edge.IsPassable == true)
			{
				int rand = Random.Range(0, corridorIDsRandomHopper.Count);
				edge.CorridorSituationIndex = corridorIDsRandomHopper[rand];

				if (ForceCountedSituationDrafting == true)
				{
					if (corridorIDs.Count > 1)
					{
						corridorIDsRandomHopper.RemoveAt(rand);
						if (corridorIDsRandomHopper.Count == 0)
						{
							corridorIDsRandomHopper.AddRange(corridorIDs);
						}
					}
				}
			}
			else
			{
				int rand = Random.Range(0, edgeIDsRandomHopper.Count);
				edge.CorridorSituationIndex = edgeIDsRandomHopper[rand];

				if (ForceCountedSituationDrafting == true)
				{
					if (edgeIDs.Count > 1)
					{
						edgeIDsRandomHopper.RemoveAt(rand);
						if (edgeIDsRandomHopper.Count == 0)
						{
							edgeIDsRandomHopper.AddRange(edgeIDs);
						}
					}
				}
			}
		}
	}

	private void GenerateCentralDecoratorSituationData()
	{
		List<GalaxyHexCell> cells = GridCells.Cells;
		int cellsCount = cells.Count;

		List<int> decoratorSituationIndices = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfPositionTypeSituations(SituationContentType.Decorator);
		if (UseSizeFiltering == true && decoratorSituationIndices.Count > 0)
		{
			decoratorSituationIndices = FilterSituationIndicesByImplicitSizeValidity(decoratorSituationIndices);
		}

		float outerRadius = GalaxyHexDataManager.Instance.HexCellDecoratorOuterRadius;

		for (int i = 0; i < cellsCount; i++)
		{
			GalaxyHexCell cell = cells[i];

			if (cell.CentralSituationIndex == -1)
			{
				continue;
			}

			SituationData situationData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[cell.CentralSituationIndex];
			if (situationData.AllowDecorators == false)
			{
				continue;
			}

			float innerRadius = situationData.Radius;
			float availableDecoratorDistance = (outerRadius - innerRadius) * 0.5f;

			// decorators which fit between the central situation and the outer radius
			List<int> fittingDecoratorIndices = new List<int>();
			for (int j = 0; j < decoratorSituationIndices.Count; j++)
			{
				int indice = decoratorSituationIndices[j];
				// check maximum fit
				SituationData data = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[indice];
				if (data.Radius <= availableDecoratorDistance)
				{
					fittingDecoratorIndices.Add(indice);
				}
			}

			List<int> decoratorSituationIndicesRandomHopper = new List<int>(fittingDecoratorIndices);

			if (fittingDecoratorIndices.Count == 0)
			{
				if (LogCentralSituationSizeVsDecoratorSizeWarning == true)
				{
					Debug.LogWarning("No decorator small enough for cell with situation " + situationData.SceneName + " - requires decorator of size " + availableDecoratorDistance + " or smaller");
				}
				continue;
			}

			int decoratorCount = HexLibrary.RandomInclusive(DecoratorCountRange);

			List<float> decoratorAngles = Vector2Extension.GetRadialAnglesUniform(decoratorCount, 0.25f);

			for (int j = 0; j < decoratorCount; j++)
			{
				CellDecoratorData data = new CellDecoratorData();

				int hopperIndex = Random.Range(0, decoratorSituationIndicesRandomHopper.Count);

				int decoratorRandIndex = decoratorSituationIndicesRandomHopper[hopperIndex];
				data.DecoratorSituationIndex = decoratorRandIndex;

				// only remove those found in the list
				if (ForceCountedSituationDrafting == true)
				{
					if (fittingDecoratorIndices.Count > 1)
					{
						decoratorSituationIndicesRandomHopper.RemoveAt(hopperIndex);
						if (decoratorSituationIndicesRandomHopper.Count == 0)
						{
							decoratorSituationIndicesRandomHopper.AddRange(fittingDecoratorIndices);
						}
					}
				}

				SituationData decoratorSituationData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[data.DecoratorSituationIndex];

				// range is based off the radii of the central situation and the decorator
				float distance = Random.Range(innerRadius + decoratorSituationData.Radius, outerRadius - decoratorSituationData.Radius);
				data.Position = (Vector2)cell.WorldPosition + (distance * decoratorAngles[j].AngleDegreesToNormalizedVector2());

				cell.DecoratorSituationData.Add(data);
			}
		}
	}

	private void SetupPortalScene(SceneRuntimeLoadDataCell portalLoadDataCell, string biomeID)
	{
		// seed logic
		portalLoadDataCell.NextBiomeSeed = Random.Range(int.MinValue, int.MaxValue);

		portalLoadDataCell.NextBiomeID = biomeID;
	}

	private void LoadCentralSituationScenes()
	{
		Dictionary<int, SceneRuntimeLoadData> sceneLoadData = new Dictionary<int, SceneRuntimeLoadData>();

		// get the total portal number
		int totalPortalSituations = 0;

		int cellsCount = GridCells.Cells.Count;
		for (int i = 0; i < cellsCount; i++)
		{
			GalaxyHexCell cell = GridCells.Cells[i];

			if (cell.CentralSituationIndex != -1)
			{
				SituationData situationData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[cell.CentralSituationIndex];

				if (situationData.GameplayContentType == SituationGameplayContentType.Portal || situationData.GameplayContentType == SituationGameplayContentType.PortalAndArrival)
				{
					totalPortalSituations++;
				}
			}
		}

		// portal ids resolution
		List<string> portalIDs = GalaxyProgressRuntimeManager.Instance.GetBiomeIDsForPortals(totalPortalSituations);

		int openedPortalCountsForSetup = 0;

		// set scene load infos according to situation index in this loop
		for (int i = 0; i < cellsCount; i++)
		{
			GalaxyHexCell cell = GridCells.Cells[i];
			if (cell.CentralSituationIndex == -1)
			{
				continue;
			}

			SituationData situationData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[cell.CentralSituationIndex];

			SceneRuntimeLoadData srld = null;
			if (sceneLoadData.ContainsKey(cell.CentralSituationIndex))
			{
				srld = sceneLoadData[cell.CentralSituationIndex];
			}
			else
			{
				srld = new SceneRuntimeLoadData();
				srld.SceneName = situationData.SceneName;
				sceneLoadData.Add(cell.CentralSituationIndex, srld);
			}

			SceneRuntimeLoadDataCell srldc = new SceneRuntimeLoadDataCell();
			srldc.CellBase = cell;
			srldc.Position = cell.WorldPosition;

			// portals are never rotated
			if (situationData.GameplayContentType != SituationGameplayContentType.Portal)
			{
				if (situationData.CanBeRotated == true)
				{
					int r = HexLibrary.RandomInclusive(CentralSituationRotationQuantCount);
					srldc.Rotation = CentralSituationRotationQuant * r;
				}
			}

			if (situationData.GameplayContentType == SituationGameplayContentType.Portal || situationData.GameplayContentType == SituationGameplayContentType.PortalAndArrival)
			{
				SetupPortalScene(srldc, portalIDs[openedPortalCountsForSetup]);
				openedPortalCountsForSetup++;
			}
			srldc.ShouldSetupAsKey = cell.ContentType == SituationGameplayContentType.Key;

			PrepareSceneRuntimeLoadDataCell(srldc);
			srld.Cells.Add(srldc);
		}

		// foreach all the scene load data, and add to the scene runtime manager
		foreach (KeyValuePair<int, SceneRuntimeLoadData> kvp in sceneLoadData)
		{
			SceneRuntimeManager.Instance.AddSceneLoadRequest(kvp.Value);
		}

		bool bossSituationFlag = false;
		GalaxyBiomeData currentBiomeData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData;
		if (currentBiomeData.HasBoss == true)
		{
			string currentBiomeID = currentBiomeData.BiomeID;
			int includedPortalsCountFromPreviousBiomes = AccountReferenceManager.Instance.GlobalProgressionManager.Data.GetBiomeEnterCount(currentBiomeID);

			// boss guaranteed at the minimal enter count, chance based after
			if (includedPortalsCountFromPreviousBiomes == currentBiomeData.BossMinGalaxyEnterCount)
			{
				bossSituationFlag = true;
			}
			else if (includedPortalsCountFromPreviousBiomes > currentBiomeData.BossMinGalaxyEnterCount)
			{
				bossSituationFlag = Random.value <= currentBiomeData.BossChanceAfterFirst;
			}
		}

		if (bossSituationFlag == true)
		{
			GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.HadBoss = true;

			// the right most cell
			Point2Int bossSituationID = new Point2Int(int.MinValue, int.MinValue);
			for (int i = 0; i < GridCells.Cells.Count; i++)
			{
				Point2Int p = GridCells.Cells[i].Id;
				if (p.X > bossSituationID.X)
				{
					bossSituationID = p;
				}
			}

			bossSituationID += (new Point2Int(3, 0));

			Point2Int[] ringIDs = HexLibrary.GetRingCellIndices(bossSituationID, 1);

			List<GalaxyHexCell> allCells = new List<GalaxyHexCell>();

			SceneRuntimeLoadData srldInner = new SceneRuntimeLoadData();
			srldInner.SceneName = SceneSituationDataManager.Instance.EmptySceneSituationData.SceneName;

			for (int i = 0; i < ringIDs.Length; i++)
			{
				GalaxyHexCell cell = CreateCell(ringIDs[i]);
				GridCells.AddCell(cell);
				allCells.Add(cell);

				cell.ContentType = SituationGameplayContentType.None;

				SceneRuntimeLoadDataCell srldcInner = new SceneRuntimeLoadDataCell();
				srldcInner.CellBase = cell;
				srldcInner.Position = cell.WorldPosition;

				PrepareSceneRuntimeLoadDataCell(srldcInner);
				srldInner.Cells.Add(srldcInner);
			}

			SceneRuntimeManager.Instance.AddSceneLoadRequest(srldInner);

			GalaxyHexCell bossCell = CreateCell(bossSituationID);

			List<int> bossSituationIndices = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfContentTypeSituations(SituationGameplayContentType.Boss);
			bossCell.CentralSituationIndex = bossSituationIndices[Random.Range(0, bossSituationIndices.Count)];
			bossCell.ContentType = SituationGameplayContentType.Boss;

			GridCells.AddCell(bossCell);

			SceneRuntimeLoadData srld = new SceneRuntimeLoadData();
			srld.SceneName = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[bossCell.CentralSituationIndex].SceneName;

			SceneRuntimeLoadDataCell srldc = new SceneRuntimeLoadDataCell();
			srldc.CellBase = bossCell;
			srldc.Position = bossCell.WorldPosition;

			PrepareSceneRuntimeLoadDataCell(srldc);
			srld.Cells.Add(srldc);

			SceneRuntimeManager.Instance.AddSceneLoadRequest(srld);

			allCells.Add(bossCell);
			GalaxySector bossSector = CreateSector(allCells, bossCell);

			bossSector.RecalculateBounds();

			bossSector.IsVisibleOnMinimap = false;
			bossSector.IsBossSector = true;

			Sectors.Add(bossSector);
		}

		SceneRuntimeManager.Instance.ExecuteSceneLoading(CentralSituationLoadCallback, CentralSituationProgressCallback);
	}

	private void CentralSituationProgressCallback(float value)
	{
		LogProgress(Mathf.Lerp(SituationDataProgress, CentralSituationProgress, value));
	}

	private void LoadCentralDecoratorSituationScenes()
	{
		// prepare decorator generation callback chain
		Dictionary<int, SceneRuntimeLoadData> sceneLoadData = new Dictionary<int, SceneRuntimeLoadData>();

		int cellsCount = GridCells.Cells.Count;
		for (int i = 0; i < cellsCount; i++)
		{
			GalaxyHexCell cell = GridCells.Cells[i];
			int dataCount = cell.DecoratorSituationData.Count;

			for (int j = 0; j < dataCount; j++)
			{
				// found cell - get situation - decorator data
				CellDecoratorData dData = cell.DecoratorSituationData[j];
				SituationData situationData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[dData.DecoratorSituationIndex];

				// if the scene data container exists - reuse it, if not, new one
				SceneRuntimeLoadData srld = null;
				if (sceneLoadData.ContainsKey(dData.DecoratorSituationIndex))
				{
					srld = sceneLoadData[dData.DecoratorSituationIndex];
				}
				else
				{
					srld = new SceneRuntimeLoadData();
					srld.SceneName = situationData.SceneName;
					sceneLoadData.Add(dData.DecoratorSituationIndex, srld);
				}

				SceneRuntimeLoadDataCell srldc = new SceneRuntimeLoadDataCell();
				srldc.CellBase = cell;
				srldc.Position = dData.Position;

				srldc.Rotation = Random.value * 360;

				PrepareSceneRuntimeLoadDataCell(srldc);
				srld.Cells.Add(srldc);
			}
		}

		foreach (KeyValuePair<int, SceneRuntimeLoadData> kvp in sceneLoadData)
		{
			SceneRuntimeManager.Instance.AddSceneLoadRequest(kvp.Value);
		}

		if (sceneLoadData.Keys.Count == 0)
		{
			Debug.LogWarning("No decorator scenes to load");
		}

		SceneRuntimeManager.Instance.ExecuteSceneLoading(CentralSituationDecoratorLoadCallback, CentralDecoratorSituationProgressCallback);
	}

	private void CentralDecoratorSituationProgressCallback(float value)
	{
		LogProgress(Mathf.Lerp(CentralSituationProgress, CentralDecoratorSituationProgress, value));
	}

	private void LoadVertexSituationScenes()
	{
		// prepare vertex generation callback chain
		Dictionary<int, SceneRuntimeLoadData> sceneLoadData = new Dictionary<int, SceneRuntimeLoadData>();

		int verticesCount = GridVertices.Cells.Count;
		for (int i = 0; i < verticesCount; i++)
		{
			GalaxyHexVertex vertex = GridVertices.Cells[i];

			if (vertex.VertexSituationIndex == -1)
			{
				continue;
			}

			SituationData situationData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[vertex.VertexSituationIndex];

			// get existing dataObject or create a new one
			SceneRuntimeLoadData srld = null;
			if (sceneLoadData.ContainsKey(vertex.VertexSituationIndex))
			{
				srld = sceneLoadData[vertex.VertexSituationIndex];
			}
			else
			{
				srld = new SceneRuntimeLoadData();
				srld.SceneName = situationData.SceneName;
				sceneLoadData.Add(vertex.VertexSituationIndex, srld);
			}

			SceneRuntimeLoadDataCell srldc = new SceneRuntimeLoadDataCell();
			srldc.CellBase = vertex;
			srldc.Position = vertex.WorldPosition;

			if (vertex.HasThreeEdges == true)
			{
				int r = Random.Range(0, 3);
				srldc.Rotation = r * 120;
				srldc.FirstMarkerDueToRotation = (3 - r) % 3;
			}
			else
			{
				srldc.FirstMarkerDueToRotation = 0;
				srldc.Rotation = (vertex.MissingEdgeIndex + 1) * 120;
			}

			// 60 degrees shifted for the vertices which are not at 0 degrees
			if (vertex.Is0Degrees == false)
			{
				srldc.Rotation += 60;
			}

			PrepareSceneRuntimeLoadDataCell(srldc);
			srld.Cells.Add(srldc);
		}

		foreach (KeyValuePair<int, SceneRuntimeLoadData> kvp in sceneLoadData)
		{
			SceneRuntimeManager.Instance.AddSceneLoadRequest(kvp.Value);
		}

		if (sceneLoadData.Keys.Count == 0)
		{
			Debug.LogWarning("No vertex scenes to load");
		}

		SceneRuntimeManager.Instance.ExecuteSceneLoading(VertexSituationLoadCallback, VertexSituationProgressCallback);
	}
	
	private void VertexSituationProgressCallback(float value)
	{
		LogProgress(Mathf.Lerp(CentralDecoratorSituationProgress, VertexSituationProgress, value));
	}

	private void LoadEdgeSituationScenes()
	{
		// prepare corridor generation callback chain
		Dictionary<int, SceneRuntimeLoadData> sceneLoadData = new Dictionary<int, SceneRuntimeLoadData>();

		int connectionsCount = GridEdges.Cells.Count;
		for (int i = 0; i < connectionsCount; i++)
		{
			GalaxyHexEdge edge = GridEdges.Cells[i];

			if (edge.CorridorSituationIndex == -1)
			{
				continue;
			}

			SituationData situationData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[edge.CorridorSituationIndex];

			// get existing dataObject or create a new one
			SceneRuntimeLoadData srld = null;
			if (sceneLoadData.ContainsKey(edge.CorridorSituationIndex))
			{
				srld = sceneLoadData[edge.CorridorSituationIndex];
			}
			else
			{
				srld = new SceneRuntimeLoadData();

				srld.SceneName = situationData.SceneName;
				sceneLoadData.Add(edge.CorridorSituationIndex, srld);
			}

			SceneRuntimeLoadDataCell srldc = new SceneRuntimeLoadDataCell();
			srldc.CellBase = edge;
			srldc.Position = edge.WorldPosition;

			if (edge.TiltType == GalaxyHexEdge.EdgeTiltType.TopLeft)
			{
				srldc.Rotation = 30;
			}
			else if (edge.TiltType == GalaxyHexEdge.EdgeTiltType.Horizontal)
			{
				srldc.Rotation = 90;
			}
			else
			{
				srldc.Rotation = 150;
			}

			// two markers available and two possibilities to rotate it 
			int r = Random.Range(0, 2);
			srldc.FirstMarkerDueToRotation = r;
			srldc.Rotation += r * 180;

			PrepareSceneRuntimeLoadDataCell(srldc);
			srld.Cells.Add(srldc);
		}

		foreach (KeyValuePair<int, SceneRuntimeLoadData> kvp in sceneLoadData)
		{
			SceneRuntimeManager.Instance.AddSceneLoadRequest(kvp.Value);
		}

		if (sceneLoadData.Keys.Count == 0)
		{
			Debug.LogWarning("No edge scenes to load");
		}

		SceneRuntimeManager.Instance.ExecuteSceneLoading(EdgeSituationLoadCallback, EdgeSituationProgressCallback);
	}
	
	private void EdgeSituationProgressCallback(float value)
	{
		LogProgress(Mathf.Lerp(VertexSituationProgress, EdgeSituationProgress, value));
	}

	private void GenerateEdgeFillerSituationData()
	{
		/*
		General description
		This functions processes vertices of the grid and the edges they connect.
		Markers from the vertex scene and the edge's corridor scene are connected
		with lines and that way form the edge's filler situation data.
		*/
		List<GalaxyHexVertex> vertices = GridVertices.Cells;
		int verticesCount = vertices.Count;

		// processing vertices
		for (int i = 0; i < verticesCount; i++)
		{
			GalaxyHexVertex v = vertices[i];

			if (v.AllowSituation == false)
			{
				continue;
			}

			if (v.HasThreeEdges == true)
			{
				ProcessEdgeFromVertex(v, v.Edge1, 0);
				ProcessEdgeFromVertex(v, v.Edge2, 1);
				ProcessEdgeFromVertex(v, v.Edge3, 2);
			}
			else
			{
				if (v.MissingEdgeIndex == 0)
				{
					ProcessEdgeFromVertex(v, v.Edge2, 0);
					ProcessEdgeFromVertex(v, v.Edge3, 1);
				}
				else if (v.MissingEdgeIndex == 1)
				{
					ProcessEdgeFromVertex(v, v.Edge3, 0);
					ProcessEdgeFromVertex(v, v.Edge1, 1);
				}
				else if (v.MissingEdgeIndex == 2)
				{
					ProcessEdgeFromVertex(v, v.Edge1, 0);
					ProcessEdgeFromVertex(v, v.Edge2, 1);
				}
			}
		}
		
		List<GalaxyHexEdge> edges = GridEdges.Cells;
		int edgesCount = edges.Count;

		List<int> edgeFillerIndices = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.GetIndicesOfPositionTypeSituations(SituationContentType.EdgeFiller);

		for (int i = 0; i < edgesCount; i++)
		{
			GalaxyHexEdge edge = edges[i];

			for (int j = 0; j < edge.FillerSituationData.Count; j++)
			{
				EdgeFillerData data = edge.FillerSituationData[j];
				int edgeFillerIndex = edgeFillerIndices[Random.Range(0, edgeFillerIndices.Count)];
				data.EdgeFillerSituationIndex = edgeFillerIndex;
			}
		}
	}

	private void ProcessEdgeFromVertex(GalaxyHexVertex vertex, GalaxyHexEdge e, int vertexMarkerIndex)
	{
		if (e.CorridorSituationIndex == -1)
		{
			// Edge has no corridor situation
			return;
		}

		Vector2 vertexPosition = vertex.WorldPosition;
		Vector2 edgePositon = e.WorldPosition;

		// valid marker assigned by SceneRuntimeLoadDataCell FirstMarkerDueToRotation
		Transform vertexMarkerTransform = vertex.VertexSituation.GetMarkerAtIndex(vertexMarkerIndex);
		Transform edgeMarkerTransform = null;
		if (vertex == e.Vertex1)
		{
			edgeMarkerTransform = e.CorridorSituation.GetMarkerAtIndex(0);
		}
		else
		{
			edgeMarkerTransform = e.CorridorSituation.GetMarkerAtIndex(1);
		}

		Vector2 v1Pos = vertexMarkerTransform.position;
		Vector2 v2Pos = edgeMarkerTransform.position;

		Vector2 lp1 = GeometryUtilities.NearestPointOnLineV2(vertexPosition, edgePositon, v1Pos);
		Vector2 lp2 = GeometryUtilities.NearestPointOnLineV2(vertexPosition, edgePositon, v2Pos);

		float angle = 0;

		// direction from the vertex side to the edge side
		Vector2 rectDirection;

		if (vertex == e.Vertex1)
		{
			rectDirection = lp2 - lp1;
		}
		else
		{
			rectDirection = lp1 - lp2;
		}
		
		angle = Vector2Extension.ToAngleDegrees(rectDirection);

		EdgeFillerData efd = new EdgeFillerData();
		
		if (vertex == e.Vertex1)
		{
			efd.Line1Pos = lp1;
			efd.Line2Pos = lp2;
			efd.Marker1Pos = v1Pos;
			efd.Marker2Pos = v2Pos;

			efd.EdgeFillerIndex = 0;
		}
		else
		{
			efd.Line1Pos = lp2;
			efd.Line2Pos = lp1;
			efd.Marker1Pos = v2Pos;
			efd.Marker2Pos = v1Pos;

			efd.EdgeFillerIndex = 1;
		}

		efd.MarkerDistance = (v1Pos - v2Pos).magnitude;

		efd.RectAngle = angle;
		efd.CenterPos = (v1Pos + v2Pos) * 0.5f;

		e.FillerSituationData.Add(efd);
	}

	private void LoadEdgeFillerSituationScenes()
	{
		// prepare edgeFillers generation callback chain
		Dictionary<int, SceneRuntimeLoadData> sceneLoadData = new Dictionary<int, SceneRuntimeLoadData>();

		int edgesCount = GridEdges.Cells.Count;
		for (int i = 0; i < edgesCount; i++)
		{
			GalaxyHexEdge edge = GridEdges.Cells[i];

			for (int j = 0; j < edge.FillerSituationData.Count; j++)
			{
				EdgeFillerData data = edge.FillerSituationData[j];

				// get the SituationData
				int dataIndex = data.EdgeFillerSituationIndex;
				SituationData situationData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.SceneData.SituationDataList[dataIndex];

				// get existing dataObject or create a new one
				SceneRuntimeLoadData srld = null;
				if (sceneLoadData.ContainsKey(dataIndex))
				{
					srld = sceneLoadData[dataIndex];
				}
				else
				{
					srld = new SceneRuntimeLoadData();

					srld.SceneName = situationData.SceneName;
					sceneLoadData.Add(dataIndex, srld);
				}

				SceneRuntimeLoadDataCell srldc = new SceneRuntimeLoadDataCell();
				srldc.CellBase = edge;
				srldc.Position = data.CenterPos;
				srldc.Rotation = 0;
				srldc.FirstMarkerDueToRotation = data.EdgeFillerIndex;

				PrepareSceneRuntimeLoadDataCell(srldc);
				srld.Cells.Add(srldc);
			}
		}

		if (sceneLoadData.Keys.Count == 0)
		{
			Debug.LogWarning("No edge filler scenes to load");
		}

		foreach (KeyValuePair<int, SceneRuntimeLoadData> kvp in sceneLoadData)
		{
			SceneRuntimeManager.Instance.AddSceneLoadRequest(kvp.Value);
		}

		SceneRuntimeManager.Instance.ExecuteSceneLoading(EdgeFillerSituationLoadCallback, EdgeFillerSituationProgressCallback);
	}
	
	private void EdgeFillerSituationProgressCallback(float value)
	{
		LogProgress(Mathf.Lerp(EdgeSituationProgress, EdgeFillerSituationProgress, value));
	}

	#region callbacks
	private void CentralSituationLoadCallback()
	{
		Debug.Log("Central Callback");
		if (SkipCentralDecoratorSituationSpawning == false)
		{
			LoadCentralDecoratorSituationScenes();
		}
		else
		{
			if (SkipVertexSituationSpawning == false)
			{
				LoadVertexSituationScenes();
			}
			else
			{
				if (SkipEdgeSituationSpawning == false)
				{
					LoadEdgeSituationScenes();
				}
				else
				{
					EdgeFillerSituationLoadCallback();
				}
			}
		}
	}

	private void CentralSituationDecoratorLoadCallback()
	{
		Debug.Log("Central Decorator Callback");
		if (SkipVertexSituationSpawning == false)
		{
			LoadVertexSituationScenes();
		}
		else
		{
			if (SkipEdgeSituationSpawning == false)
			{
				LoadEdgeSituationScenes();
			}
			else
			{
				EdgeFillerSituationLoadCallback();
			}
		}
	}

	private void VertexSituationLoadCallback()
	{
		Debug.Log("Vertex Callback");
		if (SkipEdgeSituationSpawning == false)
		{
			LoadEdgeSituationScenes();
		}
		else
		{
			EdgeFillerSituationLoadCallback();
		}
	}

	private void EdgeSituationLoadCallback()
	{
		Debug.Log("Edge Callback");
		AreEdgeSituationsDone = true;

		if (SkipEdgeFillerSituationSpawning == false)
		{
			GenerateEdgeFillerSituationData();
			LoadEdgeFillerSituationScenes();
		}
		else
		{
			EdgeFillerSituationLoadCallback();
		}
	}

	private void EdgeFillerSituationLoadCallback()
	{
		Debug.Log("Edge Filler Callback");

		SceneRuntimeManager.Instance.UnloadAllEmptyScenes();

		LogProgress(1);

		if (_generateAllProgressCallback != null)
		{
			_generateAllProgressCallback = null;
		}

		EndCallback();
	}
	#endregion

	#region- optimizations/ situationSpecific generation procedures

	#region situation generation procedures
	public void GenerateSituationData()
	{
		GenerateCentralSituationsData();
		GenerateCentralDecoratorSituationData();
		GenerateVertexSituationsData();
		GenerateEdgeSituationData();

		LogProgress(SituationDataProgress);

		if (SkipCentralSituationSpawning == false)
		{
			LoadCentralSituationScenes();
		}
		else
		{
			if (SkipCentralDecoratorSituationSpawning == false)
			{
				LoadCentralDecoratorSituationScenes();
			}
			else
			{
				if (SkipVertexSituationSpawning == false)
				{
					LoadVertexSituationScenes();
				}
				else
				{
					if (SkipEdgeSituationSpawning == false)
					{
						LoadEdgeSituationScenes();
					}
					else
					{
						EdgeFillerSituationLoadCallback();
					}
				}
			}
		}
	}

	public void ClearSituationData()
	{
		// flagz
		AreEdgeSituationsDone = false;

		// Situations
		for (int i = 0; i < GridCells.Cells.Count; i++)
		{
			GalaxyHexCell cell = GridCells.Cells[i];
			// situation
			if (cell.CentralSituation != null)
			{
				Destroy(cell.CentralSituation.gameObject);
			}

			// data
			cell.DecoratorSituationData.Clear();

			// situation
			for (int j = 0; j < cell.DecoratorSituations.Count; j++)
			{
				Destroy(cell.DecoratorSituations[j].gameObject);
			}
			cell.DecoratorSituations.Clear();
		}
		for (int i = 0; i < GridVertices.Cells.Count; i++)
		{
			GalaxyHexVertex vertex = GridVertices.Cells[i];
			if (vertex.VertexSituation != null)
			{
				Destroy(vertex.VertexSituation.gameObject);
			}
		}

		for (int i = 0; i < GridEdges.Cells.Count; i++)
		{
			GalaxyHexEdge edge = GridEdges.Cells[i];
			// situation
			if (edge.CorridorSituation != null)
			{
				Destroy(edge.CorridorSituation.gameObject);
			}
			for (int j = 0; j < edge.FillerSituations.Count; j++)
			{
				SituationRuntimeData r = edge.FillerSituations[j];
				if (r != null)
				{
					Destroy(r.gameObject);
				}
			}
			edge.FillerSituations.Clear();
			edge.FillerSituationData.Clear();
		}

		Debug.LogWarning("Destroyed situation data.");
	}
	#endregion
	#endregion
	#endregion
}
