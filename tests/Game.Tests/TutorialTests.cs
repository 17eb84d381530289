using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>ControlsOnboardingManager at a run's start: each step shown in the info panel until the player does what it asks.</summary>
    public class TutorialTests : CombatWorld
    {
        [Fact]
        public void EachStepAdvancesWhenThePlayerDoesWhatItAsksAndTheLastHidesThePanel()
        {
            StartRun();
            ControlsOnboardingManager onboarding = ControlsOnboardingManager.RawInstance;
            InfoDisplayManager info = InfoDisplayManager.Instance;
            UINotification panel = info.DisplayTransform.GetComponentsInChildren<UINotification>(true).Last();
            Assert.Equal(0, onboarding.CurrentControlIndex);
            Assert.Equal("W/UpArrow A/LeftArrow S/DownArrow D/RightArrow Move", panel.Text.text);

            // Move asks for a second of movement input; Boost then waits for a boost, not for more moving.
            const string keys = "W@121-190,Space@195,Mouse0@201-270";
            Run(40, keys);
            Assert.Equal(0, onboarding.CurrentControlIndex);
            Assert.Equal(40f / 60f, panel.ProgressBar.value, 3);
            Run(30, keys);
            Assert.Equal(1, onboarding.CurrentControlIndex);
            Run(10, keys);
            Assert.Equal(2, onboarding.CurrentControlIndex);

            Run(70, keys);
            Assert.Equal(-1, onboarding.CurrentControlIndex);
            Assert.Equal("LMB Fire", panel.Text.text);
            Assert.Equal(1f, panel.ProgressBar.value);
            Run(40);
            Assert.Equal(0f, ((RectTransform)panel.transform).anchoredPosition.y);
        }
    }
}
