using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The developer panel: GameplaySettings' password (D, E, V) then F11 from the menu; its hotkeys and tabs.</summary>
    public class DeveloperPanelTests : World
    {
        private const string ToMenu = "Space@30,";

        [Fact]
        public void F11OpensThePanelOnlyAfterThePasswordAndAWrongKeyStartsItOver()
        {
            Start();
            Run(60, ToMenu + "F11@40,D@45,E@47,X@49,V@51,F11@55");
            Assert.Null(DeveloperOptions.RawInstance);

            Run(20, "D@62,E@64,V@66,F11@70");
            DeveloperOptions options = Object.FindObjectOfType<DeveloperOptions>();
            Assert.NotNull(options);
            Assert.True(options.CanvasGameObject.activeSelf);
            Assert.True(options.PanelList[0].gameObject.activeSelf);
            Assert.False(options.PanelList[1].gameObject.activeSelf);
            Run(30);
            FPSDisplay fps = options.GetComponentInChildren<FPSDisplay>();
            Assert.Equal("60.00", fps.Text.text);

            Run(10, "F11@115,F12@117");
            Assert.False(options.CanvasGameObject.activeSelf);
            Assert.False(fps.Counter.enabled);
            Assert.False(fps.Canvas.enabled);
        }

        [Fact]
        public void TheHotkeysAndTheTabsActionsWorkFromTheMenu()
        {
            Start();
            Run(50, ToMenu + "D@40,E@42,V@44,F11@46");
            DeveloperOptions options = DeveloperOptions.Instance;

            Run(10, "K@52,F9@54");
            Assert.False(RuntimeGameplaySettings.Instance.ShowGameplayUI);
            Assert.False(InfoDisplayManager.Instance.MainCanvas.enabled);
            Assert.Equal(32665, options.Canvas.sortingOrder);

            options.PanelList[1].ActivationButton.onClick.Invoke();
            Assert.False(options.PanelList[0].gameObject.activeSelf);
            Assert.True(options.PanelList[1].gameObject.activeSelf);
            Assert.Equal(GalaxyProgressDataManager.Instance.BiomeIDs.Count, options.PanelList[1].GetComponentsInChildren<Button>().Length);

            DeveloperPanelSharedPlayerGameplayProperties shared = (DeveloperPanelSharedPlayerGameplayProperties)options.PanelList[0];
            int credits = PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits;
            shared.AddCreditsButton.onClick.Invoke();
            shared.AddKeyButton.onClick.Invoke();
            Assert.Equal(credits + shared.CreditsToAdd, PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits);
            Assert.Equal(1, PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount);
            shared.TakeAllCreditsButton.onClick.Invoke();
            Assert.Equal(0, PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits);

            options.GetComponentInChildren<DeveloperTimeScale>().ButtonToggleTimeScale.onClick.Invoke();
            Assert.Equal(0f, Time.timeScale);
        }
    }
}
