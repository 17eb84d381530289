using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>Space jumps from the hub's minimap to the arrival cell of another sector.</summary>
    public class SpaceJumpTests : GalaxyWorld
    {
        [Fact]
        public void TheJumpConditionsGiveTheStatusARefusedJumpFiresItsEventAndAJumpMovesThePlayerToAnotherSector()
        {
            ScenePrefabs = new[] { "Galaxy/GalaxyHexGridGeneration", "Galaxy/GalaxyHexCellDiscoveryTracker", "Galaxy/GalaxySpaceJumpManager" };
            StartGalaxy(150);
            GalaxySpaceJumpManager jump = GalaxySpaceJumpManager.Instance;
            GalaxyHexGridGeneration galaxy = GalaxyHexGridGeneration.Instance;
            GalaxyHexCell target = galaxy.Sectors.Skip(1).Take(2).Single(s => s != galaxy.StartingSectorGet).ArriveCell;
            List<bool> statuses = new List<bool>();
            jump.OnJumpStatusChanged.AddListener(statuses.Add);

            // Just arrived: the timed condition holds the jump back; the hub says so and refuses the jump.
            Run(5, "Tab@151");
            Assert.IsType<GameStateHub>(GameLogic.Instance.CurrentState);
            string message;
            Assert.False(jump.GetCurrentJumpStatus(out message));
            Assert.StartsWith("Space Jump Not Ready - Wait for ", message);
            MinimapHubSubstate minimap = (MinimapHubSubstate)GameLogic.Instance.GetState<GameStateHub>().CurrentState;
            Assert.Equal(jump.CannotJumpMessage, minimap.SpaceJumpStatusText.text);
            // Every other sector's arrival cell offers the jump (the boss sector is not on the map).
            List<HexTileMinimapUIDisplay> tiles = MinimapScreenHexManager.Instance.SectorUIInstances.SelectMany(s => s.TileUIInstances).Where(t => t.VisitedButton.gameObject.activeSelf).ToList();
            Assert.Equal(galaxy.Sectors.Where(s => s != galaxy.StartingSectorGet && s.IsVisibleOnMinimap).Select(s => s.ArriveCell.Id), tiles.Select(t => t.CellID));
            HexTileMinimapUIDisplay tile = tiles.Single(t => t.CellID.Equals(target.Id));
            int refused = 0;
            MinimapScreenHexManager.Instance.OnJumpAttemptFail.AddListener(() => refused++);
            tile.VisitedButton.onClick.Invoke();
            Assert.Equal(1, refused);

            // After the wait the jump is ready; an engaging drone puts the player in combat, and its death clears it.
            Run(200, "Escape@160");
            Assert.Equal(new[] { true }, statuses);
            GameObject drone = Place("Enemies/Drone", Player.Position + new Vector3(6, 0));
            Run(60);
            Assert.True(AggroManager.EngagedThreatLevel > 0);
            Assert.False(jump.GetCurrentJumpStatus(out message));
            Assert.Equal("In Combat", message);
            drone.GetComponentInChildren<EnemyEntity>().Die();
            Run(30);
            Assert.Equal(new[] { true, false, true }, statuses);

            // From the hub, the jump to the other sector's arrival: the player lands in its arrival
            // group and the timer starts again for the new sector.
            Run(10, "Tab@446");
            tile.VisitedButton.onClick.Invoke();
            Run(240);
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.Equal(target.CentralSituation.ArrivalGroup.transform.position, Player.Position);
            Assert.Same(target, GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell());
            Assert.Equal(new[] { true, false, true, false }, statuses);
        }
    }
}
