/*
 * Two tests drive the game through scripted key presses and check its analytics. The first opens a
 * session by leaving the menu and checks the events recorded in the lobby. It then returns to the
 * menu through the pause menu and checks that the session is closed and written to an XML file
 * named after its session ID. The second checks that the session count survives a quit and
 * restart.
 */
using System.IO;
using Belvaren.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>An analytics session, with the PlayerActivityTrackingManager placed in the first scene as that scene holds it.</summary>
    public class AnalyticsTests : World
    {
        [Fact]
        public void ASessionFromLeavingTheMenuToReturningRecordsItsEventsAndWritesItsFile()
        {
            Start();
            LobbyTests.PlaceLobbyStation();
            Run(1);
            // The tracking manager is made only after the first frame and then moved into the
            // active scene, so it lives in that scene rather than wherever Instantiate put it.
            SceneManager.MoveGameObjectToScene(Object.Instantiate(Resources.Load<GameObject>("PlayerActivityTrackingManager")), SceneManager.GetActiveScene());
            Run(341, "Return@30,Return@40,Return@95-210,Escape@275");
            Assert.IsType<GameStateLobby>(GameLogic.Instance.CurrentState);
            SessionAnalytics session = AnalyticsManager.CurrentSessionAnalytics;
            Assert.Equal(new[] { "SessionStart", "EnterLobby" }, session.SessionEvents.ConvertAll(e => e.EventName));
            // The files already in the data folder are taken now, so that after the return to the
            // menu the session's file can be picked out as the only new one.
            string[] before = Directory.GetFiles(AnalyticsManager.DataPath);

            // The pause menu's Main Menu, confirmed.
            Run(100, "Escape@350,DownArrow@355,DownArrow@357,DownArrow@359,DownArrow@361,Return@365,LeftArrow@375,Return@380");
            Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);
            Assert.Null(AnalyticsManager.CurrentSessionAnalytics);
            // Assert.Single fails if the return writes no new file or more than one.
            string file = Assert.Single(Directory.GetFiles(AnalyticsManager.DataPath), f => System.Array.IndexOf(before, f) < 0);
            string xml = File.ReadAllText(file);
            // The file is removed before the content checks, so a failing assertion still leaves
            // no file behind.
            File.Delete(file);
            Assert.StartsWith(session.SessionID, Path.GetFileName(file));
            Assert.Contains("<SessionID>" + session.SessionID + "</SessionID>", xml);
            Assert.True(xml.IndexOf("<EventName>EnterLobby</EventName>") < xml.IndexOf("<EventName>SessionEnd</EventName>"));
        }

        [Fact]
        public void AfterARestartTheSessionCountGoesOnFromTheSavedOne()
        {
            Start();
            Run(1);
            // CreateSession returns the new session count, which is saved before the quit.
            int first = AnalyticsManager.CreateSession();
            StandIn.Quit();

            Start();
            // For example, if the first count is 3, the restarted game's next session is 4 and its
            // ID ends in "_4".
            Assert.Equal(first + 1, AnalyticsManager.CreateSession());
            Assert.EndsWith("_" + (first + 1), AnalyticsManager.CurrentSessionAnalytics.SessionID);
        }
    }
}
