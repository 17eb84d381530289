using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The kiosk session timer (TemporarySessionTimer) placed in the first scene as a kiosk build holds it, with its shipped 15 minutes.</summary>
    public class KioskTimerTests : CombatWorld
    {
        [Fact]
        public void AfterItsTimeTheNextEndOfARunLocksTheGameUntilTheStaffKeys()
        {
            StartRun(0, ("TemporarySessionTimer", Vector2.zero));
            TemporarySessionTimer timer = Object.FindObjectOfType<TemporarySessionTimer>();
            Assert.Equal(TemporarySessionTimer.TimerStateType.Running, timer.State);

            // The whole session is played out frame by frame.
            int frames = Mathf.CeilToInt(timer.TimeLimitSeconds * 60f);
            Run(frames);
            Assert.True(timer.CurrentTime > timer.TimeLimitSeconds);
            Assert.Equal(TemporarySessionTimer.TimerStateType.Running, timer.State);
            Assert.False(timer.ActiveObject.activeSelf); // a running round is never interrupted

            // The developer panel's kill; then the death screen's Restart loads a new run behind the lock.
            PlayerReferenceManager.Instance.ForceKillPlayer(0);
            Run(1);
            Assert.Equal(TemporarySessionTimer.TimerStateType.WaitingForScreen, timer.State);
            int now = Time.frameCount;
            Run(400, "Return@" + (now + 280));
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.Equal(TemporarySessionTimer.TimerStateType.Screen, timer.State);
            Assert.True(timer.ActiveObject.activeSelf);
            Assert.False(InputManager.IsEnabled);

            // It stays: no player input reaches the game, and only Ctrl+F3 ends it, to the menu.
            Run(200, "Return@" + (now + 420) + ",Escape@" + (now + 440) + ",F3@" + (now + 460));
            Assert.True(timer.ActiveObject.activeSelf);
            Assert.False(InputManager.IsEnabled);
            Run(100, "LeftControl@" + (now + 600) + "-" + (now + 620) + ",F3@" + (now + 610));
            Assert.False(timer.ActiveObject.activeSelf);
            Assert.True(InputManager.IsEnabled);
            Assert.Equal(TemporarySessionTimer.TimerStateType.Stopped, timer.State);
            Assert.Equal(0f, timer.CurrentTime);
            Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);
        }

        [Fact]
        public void TheScenesCopiesLoadedAgainGiveWayToTheOneRunningTimer()
        {
            StartRun(0, ("TemporarySessionTimer", Vector2.zero));
            TemporarySessionTimer timer = Object.FindObjectOfType<TemporarySessionTimer>();

            // The scene holding the timer is loaded twice more, each time with its own copy.
            for (int i = 0; i < 2; i++)
            {
                Place("TemporarySessionTimer", Vector2.zero);
                Run(2);
            }
            Assert.Single(Object.FindObjectsOfType<TemporarySessionTimer>());
            Assert.Same(timer, TemporarySessionTimer.RawInstance);
        }
    }
}
