/*
 * Checks the menu's settings, statistics, reset progress and exit buttons and their dialogs, all
 * driven by arrow keys, Return and Escape. Five DownArrows reach Exit, four reach Reset Progress,
 * three Statistics and two Settings.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>The menu's buttons, moved and pressed with the keyboard: Return leaves the splash at frame 30.</summary>
    public class MenuTests : World
    {
        /// <summary>
        /// The trailing comma lets further steps be appended to this one.
        /// </summary>
        private const string ToMenu = "Return@30,";

        private static GameObject Selected { get { return EventSystem.current.currentSelectedGameObject; } }

        [Fact]
        public void ExitAsksFirstThenQuitsAndFlushesTheSaves()
        {
            Start();
            // The exit dialog opens with No selected, and the progression key has not been saved
            // yet.
            Run(55, ToMenu + "DownArrow@40,DownArrow@42,DownArrow@44,DownArrow@46,DownArrow@48,Return@50");
            GameStateDialog dialog = Assert.IsType<GameStateDialog>(GameLogic.Instance.CurrentState);
            Assert.Equal("No", Selected.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Assert.False(PlayerPrefs.HasKey(SaveLoadDataManager.PROGRESSION_MANAGER_KEY));

            // LeftArrow moves off No and Return confirms, so the game quits and the progression is
            // saved.
            Run(100, "LeftArrow@60,Return@70");

            Assert.True(StandIn.HasQuit);
            Assert.True(PlayerPrefs.HasKey(SaveLoadDataManager.PROGRESSION_MANAGER_KEY));
        }

        [Fact]
        public void CancellingTheExitDialogReturnsToTheMenu()
        {
            Start();
            // Escape on the menu opens the same exit dialog, and a second Escape closes it without
            // quitting.
            Run(60, ToMenu + "Escape@40");
            Assert.IsType<GameStateDialog>(GameLogic.Instance.CurrentState);

            Run(10, "Escape@65");

            Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);
            Assert.False(StandIn.HasQuit);
        }

        [Fact]
        public void ResetProgressConfirmedResetsTheProgression()
        {
            Start();
            Run(35, ToMenu);
            GlobalProgressionManager progression = AccountReferenceManager.Instance.GlobalProgressionManager;
            // A nonzero death count lets the check below show that the reset took place.
            progression.Data.DeathCount = 9;

            Run(45, "DownArrow@40,DownArrow@42,DownArrow@44,DownArrow@46,Return@50,LeftArrow@60,Return@70");

            Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);
            Assert.Equal(0, progression.Data.DeathCount);
        }

        [Fact]
        public void SettingsAndStatisticsOpenAndBackReturnsToTheMenu()
        {
            Start();
            Run(50, ToMenu + "DownArrow@40,DownArrow@42,Return@45");
            Assert.IsType<GameStateSettings>(GameLogic.Instance.CurrentState);

            Run(20, "Escape@55");
            Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);

            // Three DownArrows reach Statistics from the top, so leaving Settings puts the
            // selection back on the first button.
            Run(20, "DownArrow@72,DownArrow@74,DownArrow@76,Return@78");
            Assert.IsType<GameStateStatistics>(GameLogic.Instance.CurrentState);

            Run(10, "Escape@95");
            Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);
        }
    }
}
