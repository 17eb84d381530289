using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The lobby's armory, placed with the station as the lobby scene holds it: research and purchases paid from the shared credits.</summary>
    public class ArmoryTests : World
    {
        [Fact]
        public void ACollectedPartIsResearchedThenBoughtWithTheSharedCreditsAndTheSeedIsKept()
        {
            Start();
            LobbyTests.PlaceLobbyStation();
            Run(35, "Return@30");
            // A part collected in a run is a research point for the account.
            PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.AddWeaponComponent(WeaponComponentManager.Instance.GetComponentByID("WC_Rapid"));
            Run(337, "Return@40,Return@95-210,Escape@275,E@350,Return@360,Return@370");
            PlayerInterface player = PlayerReferenceManager.Instance.GetPlayer(0).SessionData.Interface;
            Belvaren.Systems.SharedPlayerCreditsManager credits = PlayerReferenceManager.Instance.SharedPlayerCreditsManager;
            LobbyArmoryManager armory = LobbyArmoryManager.Instance;
            LobbyItemStateMachine rapid = armory.Items.Find(i => i.WeaponPartID == "WC_Rapid");
            Assert.Equal(LobbyItemStateMachine.LobbyItemState.Unavailable, armory.Items.Find(i => i.WeaponPartID == "WD_Charger").CurrentState);
            Assert.True(SaveLoadManager.Load("ARMORY_SETUP_SEED_KEY", out int seed, false));

            Assert.Equal(LobbyItemStateMachine.LobbyItemState.InResearch, rapid.CurrentState);
            Assert.Equal("1/3", rapid.ResearchTextList[0].text);
            credits.CurrentCredits = 20;

            Run(40, "S@373-400,E@405,E@410");
            Assert.True(AccountReferenceManager.Instance.GlobalProgressionManager.IsResearched("WC_Rapid"));
            Assert.Equal(LobbyItemStateMachine.LobbyItemState.Available, rapid.CurrentState);
            Assert.Equal(20 - 2 * 5, credits.CurrentCredits);

            // Buying needs the part's lobby price (20) in the shared credits.
            Run(10, "E@415");
            Assert.Equal(10, credits.CurrentCredits);
            Assert.False(player.PlayerWeaponComponentManager.WeaponComponentSlots[0].HasReference);
            credits.CurrentCredits = 50;
            Run(10, "E@425");
            Assert.Equal(30, credits.CurrentCredits);
            Assert.Equal("WC_Rapid", player.PlayerWeaponComponentManager.WeaponComponentSlots[0].WeaponComponentReference.ID);
            StandIn.Quit();

            // Next time the lobby opens with the same seed, and the researched part is a free one.
            Start();
            LobbyTests.PlaceLobbyStation();
            Run(150, "Return@30,Return@40");
            Assert.IsType<GameStateLobby>(GameLogic.Instance.CurrentState);
            Assert.True(SaveLoadManager.Load("ARMORY_SETUP_SEED_KEY", out int kept, false));
            Assert.Equal(seed, kept);
            Assert.Contains("WC_Rapid", LobbyArmoryManager.PlayerFreeComponentsMap[0]);
            Run(40, "E@160,Return@170,Return@180");
            WeaponComponentSlot slot = PlayerReferenceManager.Instance.GetPlayer(0).SessionData.Interface.PlayerWeaponComponentManager.WeaponComponentSlots[0];
            Assert.Equal("WC_Rapid", slot.WeaponComponentReference.ID);
            Assert.True(slot.WeaponComponentInstance.OwnershipData.IsFree);
        }
    }
}
