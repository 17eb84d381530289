/*
 * Drives the game with scripted keyboard, mouse and pad input to check how device numbers are
 * given out, taken and freed. Device 0 serves both the keyboard and the mouse, and each pad takes
 * the next number. Kicking a player frees its device, and adding a player with that device takes
 * it again. When a bound pad drops, the game switches to the controller-disconnected state, and a
 * pad connecting switches it back.
 */
using System.Linq;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

namespace Game.Tests
{
    public class InputDeviceTests : CombatWorld
    {
        [Fact]
        public void TheKeyboardIsDeviceZeroAndThePadsFollow()
        {
            Start(null, 2);
            Run(35, "Return@30");

            Assert.Equal(new[] { 0, 1, 2 }, InputManager.UnmappedDevices.OrderBy(d => d));
            // GamepadCount includes device 0, so two pads give 3.
            Assert.Equal(3, InputManager.GamepadCount);

            // Each step is one frame, so the trigger at 36 and the mouse button at 37 are judged
            // apart, each reporting the device that pressed Fire.
            Run(1, "Pad2.RightTrigger=1@36");
            Assert.Equal(2, InputManager.GetDeviceButtonDown(ContextAction.Fire));
            Run(1, "Mouse0@37");
            Assert.Equal(0, InputManager.GetDeviceButtonDown(ContextAction.Fire));
        }

        [Fact]
        public void AKickedKeyboardPlayerFreesTheKeyboardToJoinAgain()
        {
            StartRun();
            Assert.True(InputManager.IsDeviceTaken(0));
            PlayerReferenceManager.Instance.KickPlayer(0); // as the pause menu's remove player does
            Assert.False(InputManager.IsDeviceTaken(0));

            // Device 0 can be claimed here only because the kick freed it, and the player added
            // with it becomes the keyboard player.
            int player = PlayerReferenceManager.Instance.AddPlayer(0);
            Assert.Equal(player, InputManager.KeyboardPlayerNumber);
        }

        [Fact]
        public void ABoundPadDisconnectingOpensTheDisconnectedStateAndReconnectingReturns()
        {
            Start(null, 1);
            Run(350, "Return@30,Return@40,Return@95-210,Escape@275"); // the first start's cinematic and dialog skipped
            Assert.IsType<GameStateLobby>(GameLogic.Instance.CurrentState);
            // A pad joins, as the lobby station's registration does.
            int player = PlayerReferenceManager.Instance.AddPlayer(1);

            // Dropping the pad at index 0 puts the joined player's slot back to waiting.
            StandInPads.Disconnect(0);
            Run(2);
            GameStateControllerDisconnected disconnected = Assert.IsType<GameStateControllerDisconnected>(GameLogic.Instance.CurrentState);
            Assert.Equal(PlayerRegisterUIGroup.State.Waiting, disconnected.PlayerRegisterUIGroups[player].CurrentState);

            // The pad connects at index 1, not the index that dropped, and that still returns the
            // game to the lobby.
            StandInPads.Connect(1);
            Run(2);
            Assert.IsType<GameStateLobby>(GameLogic.Instance.CurrentState);
        }

        [Fact]
        public void InARunThePadsDisconnectAndReconnectPlayTheControllerSounds()
        {
            StartRun(1);
            // OneShotsPlayed records the clips played on this source, so its last entry is the
            // sound of the latest state change.
            AudioSource sfx = AudioRuntimeManager.Instance.GetAudioSourceRuntimeByID("SFX_Group_ToSlider").AudioSource;
            StandInPads.Disconnect(0);
            Run(2);
            Assert.IsType<GameStateControllerDisconnected>(GameLogic.Instance.CurrentState);
            Assert.Equal("UICancel", sfx.OneShotsPlayed.Last().name);

            StandInPads.Connect(1);
            Run(30);
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.Equal("UIClick", sfx.OneShotsPlayed.Last().name);
        }
    }
}
