/*
 * Drives the menu's multiplayer registration with pad presses. A pad's RightTrigger claims a slot
 * and B frees it, and Continue is enabled only while at least two slots are registered. Continue
 * adds one player per registered slot, gives each the gamepad of its slot in registration order,
 * and loads the lobby. Without pads, the button opens a dialog instead.
 */
using UnityEngine.SceneManagement;
using XInputDotNetPure;
using Xunit;

namespace Game.Tests
{
    /// <summary>Multiplayer from the menu (second button, pressed at frame 50).</summary>
    public class MultiplayerTests : World
    {
        /// <summary>
        /// Return at 30 leaves the splash, then DownArrow at 40 and Return at 50 press the
        /// multiplayer button.
        /// </summary>
        private const string ToMultiplayer = "Return@30,DownArrow@40,Return@50";

        [Fact]
        public void PadsClaimAndFreeSlotsAndContinueAddsTheTwoPlayersAndLoadsTheLobby()
        {
            Start(null, 2);
            Run(75, ToMultiplayer + ",Pad1.RightTrigger=1@70");
            GameStateMultiplayerRegister register = Assert.IsType<GameStateMultiplayerRegister>(GameLogic.Instance.CurrentState);
            Assert.Equal(PlayerRegisterUIGroup.State.Registered, register.PlayerRegisterUIGroups[0].CurrentState);
            Assert.Equal(PlayerRegisterUIGroup.State.Waiting, register.PlayerRegisterUIGroups[1].CurrentState);
            // One registered pad is not enough to continue.
            Assert.False(register.ButtonContinue.interactable);

            Run(10, "Pad2.RightTrigger=1@80");
            Assert.True(register.ButtonContinue.interactable);

            // B frees the slot, so Continue turns off again.
            Run(10, "Pad2.B@90");
            Assert.Equal(PlayerRegisterUIGroup.State.Waiting, register.PlayerRegisterUIGroups[1].CurrentState);
            Assert.False(register.ButtonContinue.interactable);

            // Pad 2 registers again, and Pad1.A at 110 presses Continue.
            Run(30, "Pad2.RightTrigger=1@100,Pad1.A@110");

            Assert.Equal(2, PlayerReferenceManager.Instance.ActivePlayerCount);
            // Player 0 gets pad 1 and player 1 gets pad 2, matching the order the slots were
            // claimed.
            Assert.Equal(1, InputManager.GetPlayerGamepadNumber(0));
            Assert.Equal(2, InputManager.GetPlayerGamepadNumber(1));
            Run(60);
            Assert.Equal(SceneDataManager.Instance.LobbySceneName, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void WhenTheFirstSlotsPadDisconnectsContinueStillAddsThePlayersInTheLaterSlots()
        {
            Start(null, 3);
            Run(95, ToMultiplayer + ",Pad1.RightTrigger=1@70,Pad2.RightTrigger=1@80,Pad3.RightTrigger=1@90");
            GameStateMultiplayerRegister register = Assert.IsType<GameStateMultiplayerRegister>(GameLogic.Instance.CurrentState);
            Assert.Equal(PlayerRegisterUIGroup.State.Registered, register.PlayerRegisterUIGroups[2].CurrentState);

            // Index 0 is slot 0's pad, so dropping it marks that slot unavailable. Slots 1 and 2
            // are still registered, so Continue stays enabled.
            StandInPads.Disconnect(0);
            Run(5);
            Assert.Equal(PlayerRegisterUIGroup.State.Unavailable, register.PlayerRegisterUIGroups[0].CurrentState);
            Assert.True(register.ButtonContinue.interactable);

            // Continue adds only the two registered players.
            Run(10, "Pad2.A@105");
            Assert.Equal(2, PlayerReferenceManager.Instance.ActivePlayerCount);
            Run(60);
            Assert.Equal(SceneDataManager.Instance.LobbySceneName, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void WithoutPadsTheMenuSaysThereAreNotEnoughControllers()
        {
            Start();
            Run(55, ToMultiplayer);

            GameStateDialog dialog = Assert.IsType<GameStateDialog>(GameLogic.Instance.CurrentState);
            // With no pads connected, the multiplayer button opens this dialog, and Return
            // dismisses it back to the menu.
            Assert.Equal("Not enough controllers connected!", dialog.MainText.text);

            Run(10, "Return@60");
            Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);
        }
    }
}
