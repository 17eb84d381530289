using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The kiosk session timer (TemporarySessionTimer) placed in the first scene as a kiosk build holds it, with its shipped 15 minutes.</summary>
    public class KioskTimerTests : World
    {
        [Fact]
        public void AfterItsTimeTheNextEndOfARunLocksTheGameUntilTheStaffKeys()
        {
            Start("GameplayScene");
            Run(1);
            Object.Instantiate(Resources.Load<GameObject>("Players/PlayerPositionManager"));
            TemporarySessionTimer timer = Object.Instantiate(Resources.Load<GameObject>("TemporarySessionTimer")).GetComponent<TemporarySessionTimer>();
            Run(119);
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.Equal(TemporarySessionTimer.TimerStateType.Running, timer.State);

            // The whole session is played out frame by frame.
            int frames = Mathf.CeilToInt(timer.TimeLimitSeconds * 60f);
            Run(frames);
            Assert.True(timer.CurrentTime > timer.TimeLimitSeconds);
            Assert.Equal(TemporarySessionTimer.TimerStateType.Running, timer.State);
            Assert.False(timer.ActiveObject.activeSelf); // a running round is never interrupted

            // What the developer panel's win button does.
            GameLogic.Instance.ChangeState<GameStateWin>();
            Assert.Equal(TemporarySessionTimer.TimerStateType.WaitingForScreen, timer.State);
            int now = Time.frameCount;
            Run(300, "Return@" + (now + 280));
            Assert.Equal(TemporarySessionTimer.TimerStateType.Screen, timer.State);
            Assert.True(timer.ActiveObject.activeSelf);
            Assert.False(InputManager.IsEnabled);

            // It stays: no player input reaches the game, and only Ctrl+F3 ends it, to the menu.
            Run(200, "Return@" + (now + 320) + ",Escape@" + (now + 340) + ",F3@" + (now + 360));
            Assert.True(timer.ActiveObject.activeSelf);
            Assert.False(InputManager.IsEnabled);
            Run(100, "LeftControl@" + (now + 500) + "-" + (now + 520) + ",F3@" + (now + 510));
            Assert.False(timer.ActiveObject.activeSelf);
            Assert.True(InputManager.IsEnabled);
            Assert.Equal(TemporarySessionTimer.TimerStateType.Stopped, timer.State);
            Assert.Equal(0f, timer.CurrentTime);
            Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);
        }
    }
}
