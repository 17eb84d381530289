/*
 * Checks the boot path. Starting the host creates the MasterInvoker singleton, runs its callback
 * invokers to their End state, loads global progression and enters the splash state in
 * SplashScene. A key press then moves GameLogic to the menu, which switches the custom cursor and
 * fills in the version text.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTests : World
    {
        [Fact]
        public void TheHostStartCreatesTheMasterInvokerAndRunsItsInvokers()
        {
            Start();
            Run(5);

            MasterInvoker master = Object.FindObjectOfType<MasterInvoker>();
            Assert.NotNull(master);
            Assert.Same(master, MasterInvoker.Instance);
            Assert.Equal("SplashScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            foreach (AbstractCallbackInvoker invoker in master.GetComponentsInChildren<AbstractCallbackInvoker>())
                Assert.Equal(AbstractCallbackInvoker.ExecutionStateType.End, invoker.State);
            Assert.NotNull(AccountReferenceManager.Instance.GlobalProgressionManager.Data);
            Assert.IsType<GameStateSplashScreen>(GameLogic.Instance.CurrentState);
            // The loading state is registered with GameLogic even though it is not the current
            // state.
            Assert.NotNull(GameLogic.Instance.GetState<GameStateLoading>());
        }

        [Fact]
        public void AnyKeyLeavesTheSplashForTheMenuWhichShowsTheVersion()
        {
            Start();
            // With no input, the splash holds for at least 20 frames.
            Run(20);
            Assert.IsType<GameStateSplashScreen>(GameLogic.Instance.CurrentState);

            // CustomCursorGameStateLogic on the cursor's prefab: the splash hides the cursor, the menu shows the UI one.
            Assert.Equal(CustomCursorEffectsManager.CursorMode.None, CustomCursorEffectsManager.Instance.TrueCursorMode);
            Assert.False(Cursor.visible);

            // This call covers frames 21 to 25, and Space on frame 22 leaves the splash.
            Run(5, "Space@22");

            Assert.Equal(CustomCursorEffectsManager.CursorMode.UI, CustomCursorEffectsManager.Instance.TrueCursorMode);
            Assert.True(Cursor.visible);
            Assert.True(CustomCursorEffectsManager.Instance.CursorEffectParentObject.gameObject.activeSelf);
            GameStateMenu menu = Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);
            Assert.Equal(StartingGlobalProgression.Instance.GameVersion, menu.VersionText.text);
            Assert.True(menu.ActiveObject.activeInHierarchy);
        }
    }
}
