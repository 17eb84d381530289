/*
 * Tests statistics tracking across sessions and screens. The first test writes a profile, saves
 * it, and reads it back in a new session as sums and averages. The second test merges a played
 * run's counters (distance, boosts, abilities, kills, damage) into the saved profile on the
 * player's death and shows them in the per-player table. The third checks that the death and win
 * screens show the run that just ended. Each test reaches the statistics screen with Return, three
 * DownArrows and Return.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StatisticsTests : CombatWorld
    {
        [Fact]
        public void TheStatisticsScreenShowsTheSavedProfile()
        {
            Start();
            Run(5);
            StatisticsTrackingManager.ProfileStatistics profile = StatisticsTrackingManager.Instance.CurrentProfile;
            // Two runs with 4 and 2 keys are each set as the last run and merged, so the screen
            // shows the sum 6 and the average 6 / 2 = 3.
            foreach (int keys in new[] { 4, 2 })
            {
                RunStatistics run = new RunStatistics();
                run.ValueMap[(int)RunStatisticType.KeysCollectedCount] = keys;
                profile.LastRun = run;
                profile.Union(run);
            }
            // The profile is saved before quitting, so the values the second Start shows come from
            // the saved data.
            profile.Save();
            UnityEngine.StandIn.Quit();

            Start();
            Run(60, "Return@30,DownArrow@40,DownArrow@42,DownArrow@44,Return@50");

            GameStateStatistics statistics = Assert.IsType<GameStateStatistics>(GameLogic.Instance.CurrentState);
            UIStatisticsItem[] items = statistics.GetComponentsInChildren<UIStatisticsItem>();
            UIStatisticsItem sum = System.Array.Find(items, i => i.Type == StatisticsType.Sum && i.RunStatistic == RunStatisticType.KeysCollectedCount);
            UIStatisticsItem average = System.Array.Find(items, i => i.Type == StatisticsType.Average && i.RunStatistic == RunStatisticType.KeysCollectedCount);
            Assert.Equal("Keys collected", sum.StatNameText.text);
            // Integer statistics are shown with a trailing space, as "6 ", while damage values
            // elsewhere use two decimals.
            Assert.Equal("6 ", sum.StatValueText.text);
            Assert.Equal("3 ", average.StatValueText.text);
        }

        [Fact]
        public void ARunsCountersAreMergedIntoTheSavedProfileAtItsEndAndShownOnTheScreen()
        {
            PlayerInterface player = StartRun();
            StatisticsTrackingManager tracking = StatisticsTrackingManager.Instance;
            Assert.True(tracking.CurrentRun.IsTracking);

            // W held from frame 121 to 150 moves the ship, Space boosts once, Q uses the ability
            // once and Escape pauses; tracking stops while paused and resumes after Return.
            Run(40, "W@121-150,Space@152,Q@153,Escape@155");
            Assert.True(RunManager.IsPaused);
            Assert.False(tracking.CurrentRun.IsTracking);
            Run(10, "Return@165");
            Assert.True(tracking.CurrentRun.IsTracking);
            PlayerStatistics stats = tracking.CurrentRun.GetPlayerStatistics(0);
            float distance = stats.ValueMap[(int)PlayerRunStatisticType.DistanceTravelled];
            Assert.True(distance > 1f);
            Assert.Equal(1f, stats.ValueMap[(int)PlayerRunStatisticType.BoostsUsageCount]);
            Assert.Equal(1f, stats.ValueMap[(int)PlayerRunStatisticType.AbilityUsageCount]);
            EnemyInterface drone = Place("Enemies/Drone", new Vector2(14, 2)).GetComponent<EnemyInterface>();
            Run(1);
            // A 100-damage blaster hit from the player is expected to kill the drone, which the
            // run records as one Drone kill plus positive damage dealt.
            Hit("BlasterBullet", player, drone, 100f);
            Assert.Equal(1f, stats.EntityStatisticsMap["Drone"].ValueMap[(int)PerEntityStatisticType.KilledCount]);
            Assert.True(stats.ValueMap[(int)PlayerRunStatisticType.DamageDealt] > 0f);
            Run(30); // the boost's intangible dash is over
            // The fatal damage comes from a drone out of sight.
            Hit("EnemyBullet", Place("Enemies/Drone", new Vector2(60, 60)).GetComponent<EnemyInterface>(), player, 200f);
            // One frame after the fatal hit the run is closed: CurrentRun becomes null, the
            // profile counts one run and its save holds the run's serialized ValueMap.
            Run(1);

            Assert.Null(tracking.CurrentRun);
            Assert.Equal(1, tracking.CurrentProfile.RunCount);
            Assert.True(SaveLoadManager.Load("MAIN_STATISTICS_PROFILE_KEY", out StatisticsTrackingManager.ProfileStatistics.ProfileSave saved, false));
            Assert.Contains("<ValueMap>", saved.CurrentRun);
            // The profile's last run keeps the same player statistics object that was tracked
            // during the run.
            Assert.Same(stats, tracking.CurrentProfile.LastRun.GetPlayerStatistics(0));
            Assert.Equal(120f, stats.ValueMap[(int)PlayerRunStatisticType.DamageTaken]);
            StandIn.Quit();

            Start();
            Run(60, "Return@30,DownArrow@40,DownArrow@42,DownArrow@44,Return@50");
            PlayerStatistics saved0 = StatisticsTrackingManager.Instance.CurrentProfile.SumStatistics.GetPlayerStatistics(0);
            Assert.Equal(1f, saved0.EntityStatisticsMap["Drone"].ValueMap[(int)PerEntityStatisticType.KilledCount]);
            GameStateStatistics screen = Assert.IsType<GameStateStatistics>(GameLogic.Instance.CurrentState);
            UIPlayerStatisticsTable table = screen.GetComponentInChildren<UIPlayerStatisticsTable>();
            string[] titles = System.Array.ConvertAll(table.TitleColumn.GetComponentsInChildren<UIStatisticsItem>(), i => i.StatNameText.text);
            string[] values = System.Array.ConvertAll(table.Columns[0].GetComponentsInChildren<UIStatisticsItem>(), i => i.StatValueText.text);
            // ColumnTitles index 1 labels player 1, while Columns index 0 holds that player's
            // values.
            Assert.Equal("Player 1", table.ColumnTitles[1].text);
            Assert.Equal(new[] { "Distance travelled", "Boosts used", "Abilities used", "Deaths", "Damage taken", "Damage dealt", "Killed" }, titles);
            // values[1..5] covers indices 1 to 4, the boosts, abilities, deaths and damage-taken
            // cells. Index 0 (distance) depends on movement and is only checked above to be over
            // 1, and index 5 (damage dealt) only to be positive.
            Assert.Equal(new[] { "1 ", "1 ", "1 ", "120.00" }, values[1..5]);
            Assert.Equal("1 ", values[6]);
        }

        [Fact]
        public void TheDeathAndWinScreensShowTheRunJustEnded()
        {
            PlayerInterface player = StartRun();
            EnemyInterface drone = Place("Enemies/Drone", new Vector2(14, 2)).GetComponent<EnemyInterface>();
            Run(1);
            Hit("BlasterBullet", player, drone, 100f);
            // The -1000 health change ends the run right after the drone kill, with no enemy hit.
            player.PlayerEntity.ChangeHealth(-1000f);
            Run(270);
            UIPlayerStatisticsTable table = Assert.IsType<GameStateAllPlayersDead>(GameLogic.Instance.CurrentState).GetComponentInChildren<StatisticsDisplaySetup>().PlayerStatTable;
            string[] values = System.Array.ConvertAll(table.Columns[0].GetComponentsInChildren<UIStatisticsItem>(), i => i.StatValueText.text);
            Assert.Equal("Player 1", table.ColumnTitles[1].text);
            Assert.Equal(new[] { "120.00", "1000.00", "1 " }, values[1..]);
            // The first column-title separator is drawn in the colour (1, 0.8, 0, 1).
            Assert.Equal(new Color(1f, 0.8f, 0f, 1f), table.ColumnTitleSeparators[0].color);

            // Return at frame 400 leads back into play. The win screen forced afterwards shows
            // zeros in the same cells, so it reflects the new run and not the one that ended in
            // death.
            Run(200, "Return@400");
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            GameLogic.Instance.ChangeState<GameStateWin>();
            Run(120);
            table = Assert.IsType<GameStateWin>(GameLogic.Instance.CurrentState).GetComponentInChildren<StatisticsDisplaySetup>().PlayerStatTable;
            Assert.Equal(new[] { "0.00", "0.00", "0 " }, System.Array.ConvertAll(table.Columns[0].GetComponentsInChildren<UIStatisticsItem>(), i => i.StatValueText.text)[1..]);
        }
    }
}
