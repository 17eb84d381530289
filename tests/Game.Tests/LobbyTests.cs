/*
 * Plays from the menu's single player into the lobby and checks the space station's per-player
 * states, the pilot and ship picking panels and the players' session data. A sceneLoaded handler
 * adds the station and the armory when the lobby scene loads. The tests then script key and pad
 * presses by frame number. Those numbers continue the frame count, so after StartLobby's 342
 * frames, Run(10, "E@350") presses E inside the next ten frames.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The lobby scene reached from the menu's single player, with the station and the armory placed
    /// as the lobby scene holds them. A first start plays the cinematic and the lobby dialog (skipped).
    /// </summary>
    public class LobbyTests : World
    {
        /// <summary>Places the lobby scene's station and armory when the lobby scene loads.</summary>
        internal static void PlaceLobbyStation()
        {
            // The handler stays subscribed, so the name check makes it ignore every scene loaded
            // later except the lobby.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                // Only Single-mode loads can be the lobby here, but the check is by name alone.
                if (scene.name != SceneDataManager.Instance.LobbySceneName) return;
                // Moving the copies into the lobby scene ties them to it, so they go when the
                // lobby scene unloads.
                foreach (string prefab in new[] { "Lobby/LobbySpaceStation", "Lobby/Armory" })
                    SceneManager.MoveGameObjectToScene(Object.Instantiate(Resources.Load<GameObject>(prefab)), scene);
            };
        }

        /// <summary>Plays from the Host's start into the lobby: single player from the menu, cinematic and dialog skipped.</summary>
        protected LobbySpaceStationManager StartLobby(int pads = 0)
        {
            Start(null, pads);
            PlaceLobbyStation();
            // Return at 30 leaves the splash and Return at 40 picks single player. Holding Return
            // from 95 to 210 and pressing Escape at 275 skip the first start's cinematic and
            // dialog.
            Run(342, "Return@30,Return@40,Return@95-210,Escape@275");
            Assert.IsType<GameStateLobby>(GameLogic.Instance.CurrentState);
            return LobbySpaceStationManager.Instance;
        }

        /// <summary>
        /// The cast throws if the panel in that slot is of another type, so it only works while the
        /// pilot panel is the open one for that player.
        /// </summary>
        private static UIPilotPickingPerPlayer Pilot(int player) { return (UIPilotPickingPerPlayer)UIPilotPickingRuntimeManager.Instance.PerPlayerUIs[player].UI; }
        private static UIShipPickingSingleShipManager Ship(int player) { return (UIShipPickingSingleShipManager)UIShipPickingRuntimeManager.Instance.PerPlayerUIs[player].UI; }
        private static PlayerData Player(int player) { return PlayerReferenceManager.Instance.GetPlayer(player); }
        private static AudioSource Sfx { get { return AudioRuntimeManager.Instance.GetAudioSourceRuntimeByID("SFX_Group_ToSlider").AudioSource; } }

        [Fact]
        public void InteractJoinsThenPilotAndShipArePickedAndCancellingTheShipReopensThePilot()
        {
            LobbySpaceStationManager station = StartLobby();
            // Before anyone joins, slot 0 shows its register canvas with the control hint text
            // filled in.
            Assert.Equal(LobbySpaceStationManager.LobbyPlayerState.Unregistered, station.PlayerFlags[0]);
            Assert.True(station.RegisterCanvases[0].gameObject.activeSelf);
            Assert.NotEmpty(station.RegisterCanvases[0].GetComponent<ControlInfoTextFill>().TextToFill.text);

            // E joins through the keyboard, so player 0 becomes the keyboard player and its pilot
            // panel opens on the first pilot.
            Run(10, "E@350");
            Assert.Equal(1, PlayerReferenceManager.Instance.ActivePlayerCount);
            Assert.True(Player(0).SessionData.IsKeyboardPlayer);
            Assert.Equal(LobbySpaceStationManager.LobbyPlayerState.Picking, station.PlayerFlags[0]);
            Assert.True(Pilot(0).IsOpen);
            Assert.False(station.RegisterCanvases[0].gameObject.activeSelf);
            Assert.Equal("Pilot", Pilot(0).TextAvatarName.text);

            // RightArrow moves to Ace and Return confirms, which spawns the player's interface and
            // opens the ship panel.
            Run(20, "RightArrow@355,Return@365");
            Assert.Equal("Ace", Player(0).SessionData.PlayerAvatarDataID);
            PlayerInterface first = Player(0).SessionData.Interface;
            Assert.NotNull(first);
            Assert.False(Pilot(0).IsOpen);
            Assert.True(Ship(0).IsOpen);
            Assert.Equal("Renegade", Ship(0).TextShipName.text);

            // The count is taken here so that only the sounds of the next step are compared.
            int played = Sfx.OneShotsPlayed.Count;
            Run(20, "RightArrow@375,Backspace@385");
            Assert.False(Ship(0).IsOpen);
            Assert.Equal(new[] { "UISelect", "UICancel" }, Sfx.OneShotsPlayed.Skip(played).Select(c => c.name)); // the ship picking's change and cancel sounds
            Assert.True(Pilot(0).IsOpen);
            Assert.Equal("Ace", Pilot(0).TextAvatarName.text);
            Assert.IsType<GameStateLobby>(GameLogic.Instance.CurrentState);

            // Confirming the pilot already held keeps the same interface.
            Run(10, "Return@395");
            Assert.True(Ship(0).IsOpen);
            Assert.Same(first, Player(0).SessionData.Interface); // the same pilot again: no respawn

            // Confirming a ship respawns the interface with the new ship's stats.
            Run(30, "RightArrow@405,Return@415");
            Assert.Equal("Striker", Player(0).SessionData.PlayerShipDataID);
            PlayerInterface ship = Player(0).SessionData.Interface;
            Assert.NotSame(first, ship);
            Assert.Equal(80f - 10f, ship.PlayerEntity.HealthMax); // the Striker's health with Ace's bonus
            Assert.False(Ship(0).IsOpen);
            Assert.Equal(LobbySpaceStationManager.LobbyPlayerState.InRoom, station.PlayerFlags[0]);

            // The lobby lets the last player go down; the station's AutoReviveLevelManager revives it.
            ship.PlayerEntity.ChangeHealth(-1000);
            // One frame after the health drop the player is Down; 70 frames later it is Alive
            // again.
            Run(1);
            Assert.Equal(PlayerData.PlayerState.Down, Player(0).SessionData.State);
            Run(70);
            Assert.Equal(PlayerData.PlayerState.Alive, Player(0).SessionData.State);
            Assert.False(station.GetComponent<AutoReviveLevelManager>().IsReviving);
        }

        [Fact]
        public void AChoiceHeldByAnotherPlayerIsTakenEachPlayerPicksWithItsOwnInputAndThePlayersLeaveThroughTheHallway()
        {
            LobbySpaceStationManager station = StartLobby(1);
            // The keyboard player confirms the first pilot and the first ship.
            Run(30, "E@350,Return@360,Return@370");
            Assert.Equal("Pilot", Player(0).SessionData.PlayerAvatarDataID);
            Assert.Equal("Renegade", Player(0).SessionData.PlayerShipDataID);

            // The pad joins as player 1; its pilot panel starts on its own slot, Ace.
            Run(10, "Pad1.A@380");
            // Pad1.A at 380 joined the pad as player 1.
            Assert.Equal(LobbySpaceStationManager.LobbyPlayerState.Picking, station.PlayerFlags[1]);
            Assert.Equal("Ace", Pilot(1).TextAvatarName.text);
            Assert.False(Pilot(1).TakenGameObject.activeSelf);

            // The keyboard's RightArrow at 392 leaves player 1's panel alone, so only the pad's
            // DPadLeft moves it, onto the pilot player 0 holds.
            Run(20, "RightArrow@392,Pad1.DPadLeft@396,Pad1.A@402");
            Assert.Equal("Pilot", Pilot(1).TextAvatarName.text); // moved by the pad only
            Assert.True(Pilot(1).TakenGameObject.activeSelf);
            Assert.False(Pilot(1).AcceptDisplay.gameObject.activeSelf);
            Assert.True(Pilot(1).IsOpen); // confirming a taken pilot is refused
            Assert.Null(Player(1).SessionData.PlayerAvatarDataID);

            // The pad takes Ace, and its ship panel then rests on Renegade, which player 0 holds,
            // so the A at 428 is refused.
            Run(30, "Pad1.DPadRight@412,Pad1.A@418,Pad1.DPadLeft@424,Pad1.A@428");
            Assert.Equal("Ace", Player(1).SessionData.PlayerAvatarDataID);
            Assert.Equal("Renegade", Ship(1).TextShipName.text);
            Assert.True(Ship(1).TakenGameObject.activeSelf);
            Assert.True(Ship(1).IsOpen);

            // Once every joined player is in a room, the station's state becomes
            // AllPlayersInRooms.
            Run(20, "Backspace@436,Pad1.DPadRight@442,Pad1.A@448"); // the keyboard's Cancel is player 0's only
            Assert.Equal("Striker", Player(1).SessionData.PlayerShipDataID);
            Assert.Equal(LobbySpaceStationManager.LobbyPlayerState.InRoom, station.PlayerFlags[1]);
            Assert.Equal(LobbySpaceStationManager.LobbyState.AllPlayersInRooms, station.State);

            // Player 0 flies up through the hallway and out; then player 1 follows.
            Run(70, "W@461-530");
            // Holding W from 461 to 530 flies player 0 out, while player 1 is still in its room.
            Assert.Equal(LobbySpaceStationManager.LobbyPlayerState.Out, station.PlayerFlags[0]);
            Assert.Equal(LobbySpaceStationManager.LobbyPlayerState.InRoom, station.PlayerFlags[1]);
            Assert.Equal(LobbySpaceStationManager.LobbyState.SomePlayersOut, station.State);

            Run(60, "Pad1.LeftStickY=1@531-590");
            Assert.Equal(LobbySpaceStationManager.LobbyPlayerState.Out, station.PlayerFlags[1]);
            Assert.Equal(LobbySpaceStationManager.LobbyState.AllPlayersOut, station.State);
        }
        /// <summary>
        /// The key and the portal are placed on the ship, so the E presses reach them without
        /// flying.
        /// </summary>
        [Fact]
        public void ThePortalWithItsKeyTakesThePlayersFromTheLobbyIntoARun()
        {
            StartLobby();
            Run(30, "E@350,Return@360,Return@370");
            Vector3 ship = Player(0).SessionData.Interface.EntityMovement.transform.position;
            foreach (string prefab in new[] { "Pickups/Key", "Portals/Portal" })
                Object.Instantiate(Resources.Load<GameObject>(prefab), ship, Quaternion.identity);
            Run(70, "E@380,E@440");
            // E at 380 and E at 440 put the lobby into its pre-travel substate; 400 more frames
            // end in the gameplay scene.
            Assert.IsType<PreTravelLobbySubstate>(GameLogic.Instance.GetState<GameStateLobby>().CurrentState);
            Run(400);
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.Equal(SceneDataManager.Instance.GameplaySceneName, SceneManager.GetActiveScene().name);
        }
        [Fact]
        public void RegisteredPlayersComeThroughTheLobbyDialogIntoTheirRoomsAndPickAShipAtTheTerminal()
        {
            Start(null, 2);
            PlaceLobbyStation();
            // Takes the multiplayer path: DownArrow at 40 and Return at 50 open registration, the
            // pads register with their triggers at 70 and 80, and Pad1.A at 110 continues. Holding
            // Pad1.A from 180 to 290 skips the scenes.
            Run(400, "Return@30,DownArrow@40,Return@50,Pad1.RightTrigger=1@70,Pad2.RightTrigger=1@80,Pad1.A@110,Pad1.A@180-290,Pad2.B@360");
            Assert.IsType<GameStateLobby>(GameLogic.Instance.CurrentState);
            LobbySpaceStationManager station = LobbySpaceStationManager.Instance;
            // Players who came through registration start in their rooms, not picking.
            Assert.Equal(LobbySpaceStationManager.LobbyPlayerState.InRoom, station.PlayerFlags[0]);
            Assert.Equal(LobbySpaceStationManager.LobbyPlayerState.InRoom, station.PlayerFlags[1]);

            // Pad 1 controls player 0, so its presses open the terminal's ship panel, move to
            // Striker and confirm.
            Run(40, "Pad1.A@410,Pad1.DPadRight@420,Pad1.A@430");
            Assert.Equal("Striker", Player(0).SessionData.PlayerShipDataID);
            Assert.False(Ship(0).IsOpen);
        }
    }
}
