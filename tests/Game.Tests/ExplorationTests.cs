using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Exploring a generated galaxy: the cells the camera enters, what each sector holds, what the camera sees.</summary>
    public class ExplorationTests : GalaxyWorld
    {
        [Fact]
        public void TheTrackerReportsEnteredAndFirstVisitedCellsSectorsCountTheirObjectsAndOcclusionSwitchesThem()
        {
            ScenePrefabs = new[] { "Galaxy/GalaxyHexGridGeneration", "Galaxy/GalaxyHexCellDiscoveryTracker" };
            StartGalaxy(150);
            GalaxyHexCellDiscoveryTracker tracker = GalaxyHexCellDiscoveryTracker.Instance;
            GalaxySector sector = GalaxyHexGridGeneration.Instance.StartingSectorGet;
            GalaxyHexCell start = sector.ArriveCell, other = sector.Cells.Single(c => c != start);
            Assert.Same(start, tracker.GetCurrentPlayerCell());
            Assert.Equal(HexTileDiscoverStateType.Visited, start.DiscoverState);
            Assert.Equal(HexTileDiscoverStateType.DiscoveredUnknown, other.DiscoverState);
            List<Point2Int> entered = new List<Point2Int>(), firstVisits = new List<Point2Int>();
            tracker.OnCellIDChanged.AddListener((from, to) => entered.Add(to));
            tracker.OnEnterNewCell.AddListener((from, to) => firstVisits.Add(to));

            // Two drones in the starting cell, out of sight of the player; an asteroid in the other
            // cell, out of the camera's view and switched off.
            GameObject[] drones = { Place("Enemies/Drone", start.WorldPosition + new Vector3(25, 20)), Place("Enemies/Drone", start.WorldPosition + new Vector3(-25, 20)) };
            GameObject asteroid = Place("Galaxy/Asteroid", other.WorldPosition);
            Run(1);
            SectorRegistrationRuntimeManager registry = SectorRegistrationRuntimeManager.Instance;
            Assert.Equal(2, registry.GetRegisteredEntities(sector.ID, "Enemy").Count);
            Assert.Single(registry.GetRegisteredEntities(sector.ID, "Asteroid"));
            Assert.False(asteroid.activeSelf);

            List<int> emptied = new List<int>();
            registry.OnSectorIDTagEmptied.AddListener((s, tag) => emptied.Add(s));
            drones[0].GetComponentInChildren<EnemyEntity>().Die();
            Run(1);
            Assert.Empty(emptied);
            drones[1].GetComponentInChildren<EnemyEntity>().Die();
            Run(1);
            Assert.Equal(new[] { sector.ID }, emptied);
            Assert.True(registry.IsTagEmpty(sector.ID, "Enemy"));

            // The camera moves into the other cell: entered, visited the first time, the asteroid in view.
            CameraManager.Instance.HardPositionOverrideVector = other.WorldPosition;
            CameraManager.Instance.HardPositionOverride = true;
            Run(40);
            Assert.Same(other, tracker.GetCurrentPlayerCell());
            Assert.Equal(new[] { other.Id }, entered);
            Assert.Equal(new[] { other.Id }, firstVisits);
            Assert.Equal(HexTileDiscoverStateType.Visited, other.DiscoverState);
            Assert.True(asteroid.activeSelf);

            // Back again: entered, not a first visit; the asteroid switched off once out of view a while.
            CameraManager.Instance.HardPositionOverrideVector = start.WorldPosition;
            Run(90);
            Assert.Equal(new[] { other.Id, start.Id }, entered);
            Assert.Equal(new[] { other.Id }, firstVisits);
            Assert.False(asteroid.activeSelf);
            Assert.Single(registry.GetRegisteredEntities(sector.ID, "Asteroid"));

            // The camera and the ship off the map: the ship is brought back to the last cell's edge, towards where it went.
            Vector3 away = start.WorldPosition + new Vector3(-300, -300);
            MoveShip(away);
            CameraManager.Instance.HardPositionOverrideVector = away;
            Run(40);
            float edge = GalaxyHexDataManager.Instance.HexCellDecoratorOuterRadius - GalaxyHexDataManager.Instance.SafeCastRadius;
            Vector3 awayCell = CellUtilities.GetPositionForCell(CellUtilities.GetCellIDForPosition(away));
            Assert.True((start.WorldPosition + (awayCell - start.WorldPosition).normalized * edge - Player.Position).magnitude < 0.01f);
        }
    }
}
