using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The galaxy's hex grid and its situations, generated while loading the gameplay scene.</summary>
    public class GalaxyTests : GalaxyWorld
    {
        private static string Signature(GalaxyHexGridGeneration galaxy)
        {
            return string.Join(";", galaxy.GridCells.Cells.Select(c => c.Id + c.ContentType.ToString() + c.CentralSituation.SituationDataAsset.SceneName + c.CentralSituation.transform.eulerAngles.z))
                + string.Join(";", galaxy.GridVertices.Cells.Where(v => v.VertexSituation != null).Select(v => v.Id + v.VertexSituation.SituationDataAsset.SceneName + v.VertexSituation.transform.eulerAngles.z));
        }

        [Fact]
        public void GenerationBuildsTheGridAndItsSituationsFromTheRunSeedAndTheSameSeedGivesTheSameGalaxy()
        {
            Start("GameplayScene");
            SceneManager.sceneLoaded += PlaceSceneContent;
            // The loading bar while generating: back to 0 when generation starts, then rising to 1.
            List<float> progress = new List<float>();
            Slider bar = GameLogic.Instance.GetState<GameStateLoading>().LoadingProgressSlider;
            for (int i = 0; i < 150; i++) { Run(1); progress.Add(bar.value); }
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            List<float> generation = progress.Skip(progress.LastIndexOf(0f)).ToList();
            Assert.Equal(generation.OrderBy(v => v), generation);
            Assert.Contains(generation, v => v > 0.1f && v < 1f);
            Assert.Equal(1f, generation.Last());

            GalaxyHexGridGeneration galaxy = GalaxyHexGridGeneration.Instance;
            // The custom sector first, away from the reserved origin; then the two random sectors,
            // the first one at the origin; then the boss sector (the biome always has one), right of them all.
            // Each cell's situation is of its content type.
            Assert.Equal(4, galaxy.Sectors.Count);
            GalaxySector boss = galaxy.Sectors[3];
            Assert.True(boss.IsBossSector && !boss.IsVisibleOnMinimap);
            Assert.Equal(SituationGameplayContentType.Boss, boss.ArriveCell.ContentType);
            Assert.Equal(6, boss.Cells.Count(c => c.ContentType == SituationGameplayContentType.None));
            Assert.All(galaxy.Sectors.Take(3).SelectMany(s => s.Cells), c => Assert.True(c.Id.X < boss.ArriveCell.Id.X - 1));
            GalaxyHexCell custom = galaxy.Sectors[0].Cells.Single();
            Assert.Same(Resources.Load<SectorDefinitionData>("Sectors/ItemSector"), galaxy.Sectors[0].CustomSectorDefinitionData);
            Assert.True(HexLibrary.AxialDistance(0, 0, custom.Id.X, custom.Id.Y) > 1);
            Assert.Equal(SituationGameplayContentType.Item, custom.ContentType);
            Assert.Equal(new Point2Int(0, 0), galaxy.Sectors[1].ArriveCell.Id);
            Assert.All(galaxy.Sectors.Skip(1).Take(2), s => Assert.Equal(SituationGameplayContentType.Arrival, s.ArriveCell.ContentType));
            Assert.All(galaxy.GridCells.Cells, c => Assert.Equal(c.ContentType, c.CentralSituation.SituationDataAsset.GameplayContentType));
            Assert.Single(galaxy.GridCells.Cells, c => c.ContentType == SituationGameplayContentType.Portal);
            Assert.Single(galaxy.GridCells.Cells, c => c.ContentType == SituationGameplayContentType.Key);

            // Situations set up: the key cell's key shown, the portal leading to the next biome.
            SituationRuntimeData key = galaxy.GridCells.Cells.Single(c => c.ContentType == SituationGameplayContentType.Key).CentralSituation;
            Assert.True(key.KeyContent.Single().activeInHierarchy);
            PortalBehaviour portal = galaxy.GridCells.Cells.Single(c => c.ContentType == SituationGameplayContentType.Portal).CentralSituation.GetComponentInChildren<PortalBehaviour>();
            Assert.Equal("Green", portal.NextBiomeID);
            Assert.NotEqual(-1, portal.NextBiomeSeed);

            // Corridors between the cells of a sector, edges on the border, vertex situations with
            // their fillers; none around the custom sector, which generates no such content.
            Assert.All(galaxy.GridEdges.Cells, e => Assert.Equal(e.Cell1 && e.Cell1.MySector == galaxy.Sectors[0] || e.Cell2 && e.Cell2.MySector == galaxy.Sectors[0] ? null
                : e.IsPassable ? "SitCorridor" : "SitEdge", e.CorridorSituation ? e.CorridorSituation.SituationDataAsset.SceneName : null));
            Assert.Equal(2, galaxy.GridEdges.Cells.Count(e => e.IsPassable));
            Assert.All(galaxy.GridVertices.Cells.Where(v => v.AllowSituation), v => Assert.Equal(v.HasThreeEdges ? "SitVertex3" : "SitVertex2", v.VertexSituation.SituationDataAsset.SceneName));
            Assert.All(galaxy.GridEdges.Cells, e => Assert.Equal(e.CorridorSituation ? 2 : 0, e.FillerSituations.Count));
            // Each filler joins a vertex's marker and the corridor's marker facing it along the border: both on the line from the
            // vertex to the edge, the filler running from the edge's first vertex towards its second.
            Assert.All(galaxy.GridEdges.Cells.SelectMany(e => e.FillerSituationData.Select(f => (e, f))), x =>
            {
                Assert.True((x.f.Marker1Pos - x.f.Line1Pos).magnitude < 0.01f && (x.f.Marker2Pos - x.f.Line2Pos).magnitude < 0.01f);
                Assert.True(Vector2.Angle(x.f.Line2Pos - x.f.Line1Pos, x.e.Vertex2.WorldPosition - x.e.Vertex1.WorldPosition) < 1f);
            });
            // and lays its pieces along the border between its two markers.
            Assert.All(galaxy.GridEdges.Cells.SelectMany(e => e.FillerSituations), filler =>
            {
                EdgeFillerData data = filler.GetComponent<EdgeFillerCellSetupBehaviour>().MyFillerData;
                Vector2 along = data.Marker2Pos - data.Marker1Pos;
                Assert.All(filler.GetComponentsInChildren<EdgeFillerContent>().Select(p => (Vector2)p.transform.position - data.Marker1Pos), off =>
                    Assert.True(Mathf.Abs(along.x * off.y - along.y * off.x) / along.magnitude < 0.01f && Vector2.Dot(off, along) > 0 && Vector2.Dot(off, along) < along.sqrMagnitude));
                Assert.True(filler.GetComponentsInChildren<EdgeFillerContent>().Length > 2);
            });
            Assert.Equal(1, SceneManager.sceneCount);

            // The player arrives in the starting sector's arrival cell.
            GalaxyHexCell start = galaxy.StartingSectorGet.ArriveCell;
            Assert.Equal(start.CentralSituation.ArrivalGroup.transform.position, Player.Position);

            // Restarting the run with the same seed generates the same galaxy.
            string first = Signature(galaxy);
            Run(170, "Escape@151,DownArrow@155,Return@160");
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.NotSame(galaxy, GalaxyHexGridGeneration.Instance);
            Assert.Equal(first, Signature(GalaxyHexGridGeneration.Instance));
        }
    }
}
