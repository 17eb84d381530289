using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Portals: keys slotted in, then entered to the next galaxy, to the lobby, or to the win screen.</summary>
    public class PortalTests : GalaxyWorld
    {
        [Fact]
        public void KeysSlottedInOpenThePortalAndEnteringItRecordsTheProgressAndLoadsTheNextGalaxy()
        {
            StartGalaxy(150);
            GalaxyHexGridGeneration galaxy = GalaxyHexGridGeneration.Instance;
            PortalBehaviour portal = galaxy.GridCells.Cells.Single(c => c.ContentType == SituationGameplayContentType.Portal).CentralSituation.GetComponentInChildren<PortalBehaviour>();
            List<PortalBehaviour.PortalState> states = new List<PortalBehaviour.PortalState>();
            int keysAdded = 0, entered = 0;
            portal.Events.OnPortalKeyAdded.AddListener((p, count) => keysAdded = count);
            portal.Events.OnPortalEnter.AddListener(p => entered++);
            // One socket around the portal per key it requires, locked until its key is slotted.
            Belvaren.Systems.GalaxyPortalSocket socket = portal.GetComponentInChildren<Belvaren.Systems.GalaxyPortalSocketManager>().Sockets.Single();
            Assert.True(socket.Locked && !socket.UnlockGO.activeSelf);
            Assert.Equal(3f, (socket.transform.position - portal.transform.position).magnitude, 3);

            // A key picked up: the portal has its keys; interacting slots them in and it opens.
            Place("Pickups/Key", Player.Position);
            Run(5);
            Assert.Equal(1, PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount);
            Assert.True(portal.GetStateData(PortalBehaviour.PortalState.HasKeys).ActiveObjects.Single().activeSelf);
            MoveShip(portal.transform.position);
            Run(70, "E@160");
            Assert.Equal(1, keysAdded);
            Assert.True(!socket.Locked && socket.UnlockGO.activeSelf);
            Assert.Equal(0, PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount);
            Assert.True(portal.GetStateData(PortalBehaviour.PortalState.Active).ActiveObjects.Single().activeSelf);

            // Entering records the portal's galaxy, travels and loads it: the index advances and the
            // seed is the portal's.
            int seed = GalaxyProgressRuntimeManager.Instance.CurrentGalaxySeed;
            Run(10, "E@226");
            Assert.Equal(1, entered);
            Assert.Equal(2, GalaxyProgressRuntimeManager.Instance.GalaxyProgressData.Count);
            Assert.IsType<PreTravelPlayingSubstate>(GameLogic.Instance.GetState<GameStatePlaying>().CurrentState);
            Run(400);
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.Equal(1, GalaxyProgressRuntimeManager.Instance.CurrentGalaxyIndex);
            Assert.Equal(portal.NextBiomeSeed, GalaxyProgressRuntimeManager.Instance.CurrentGalaxySeed);
            Assert.NotEqual(seed, GalaxyProgressRuntimeManager.Instance.CurrentGalaxySeed);
            Assert.NotSame(galaxy, GalaxyHexGridGeneration.Instance);
        }

        [Fact]
        public void InTheLastBiomeThePortalLeadsToTheLobbyAndTheRunEndsAsAWin()
        {
            // The tutorial, the biome after the last in the list, started as the loading state's flag starts it.
            Start("GameplayScene");
            Run(1);
            GameLogic.Instance.GetState<GameStateLoading>().GoToTutorial = true;
            Object.Instantiate(Resources.Load<GameObject>("Players/PlayerPositionManager"));
            Run(119);
            Assert.True(GalaxyProgressRuntimeManager.Instance.IsInTutorialBiome);
            RunManager.RunResult? result = null;
            RunManager.OnRunEnded.AddListener(r => result = r);

            Place("Pickups/Key", Player.Position);
            Place("Portals/Portal", Player.Position);
            Run(65, "E@125,E@180");
            Assert.IsType<PreTravelPlayingSubstate>(GameLogic.Instance.GetState<GameStatePlaying>().CurrentState);
            Run(300);
            Assert.Equal(RunManager.RunResult.Win, result);
            Assert.True(AccountReferenceManager.Instance.GlobalProgressionManager.Data.DidSeeTutorial);
            Assert.Equal("LobbyScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AWinPortalLeadsToTheWinScreen()
        {
            StartRun();
            Place("Portals/WinPortal", Player.Position);
            Run(60, "E@125,E@170");
            Assert.IsType<GameStateWin>(GameLogic.Instance.CurrentState);
        }
    }
}
