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
            SingletonInvoker singletons = master.GetComponentInChildren<SingletonInvoker>();
            Assert.Equal(AbstractCallbackInvoker.ExecutionStateType.End, singletons.State);
        }
    }
}
