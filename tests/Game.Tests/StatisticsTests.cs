using Xunit;

namespace Game.Tests
{
    public class StatisticsTests : World
    {
        [Fact]
        public void TheStatisticsScreenShowsTheSavedProfile()
        {
            Start();
            Run(5);
            StatisticsTrackingManager.ProfileStatistics profile = StatisticsTrackingManager.Instance.CurrentProfile;
            foreach (int keys in new[] { 4, 2 })
            {
                RunStatistics run = new RunStatistics();
                run.ValueMap[(int)RunStatisticType.KeysCollectedCount] = keys;
                profile.LastRun = run;
                profile.Union(run);
            }
            profile.Save();
            UnityEngine.StandIn.Quit();

            Start();
            Run(60, "Return@30,DownArrow@40,DownArrow@42,DownArrow@44,Return@50");

            GameStateStatistics statistics = Assert.IsType<GameStateStatistics>(GameLogic.Instance.CurrentState);
            UIStatisticsItem[] items = statistics.GetComponentsInChildren<UIStatisticsItem>();
            UIStatisticsItem sum = System.Array.Find(items, i => i.Type == StatisticsType.Sum && i.RunStatistic == RunStatisticType.KeysCollectedCount);
            UIStatisticsItem average = System.Array.Find(items, i => i.Type == StatisticsType.Average && i.RunStatistic == RunStatisticType.KeysCollectedCount);
            Assert.Equal("Keys collected", sum.StatNameText.text);
            Assert.Equal("6 ", sum.StatValueText.text);
            Assert.Equal("3 ", average.StatValueText.text);
        }
    }
}
