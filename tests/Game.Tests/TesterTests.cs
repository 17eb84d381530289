/*
 * Drives the game's own testers through keys. F2 from the developer panel starts a cycle tester
 * that walks menu, lobby, play, hub and pause and returns to the lobby until F2 stops it. F5
 * starts a tester that changes biome at each start of play. The Test_* behaviours run their checks
 * on number keys, R, F9 and F7. The tests follow progress through OnStateChanged listeners and the
 * testers' own counters, and bound their waiting loops by frame counts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's own testers: GameCycleTester started by F2 from the developer panel, and the Test_* behaviours on their keys.</summary>
    public class TesterTests : GalaxyWorld
    {
        [Fact]
        public void F2WalksMenuLobbyPlayingHubPauseAndBackByItselfUntilF2StopsIt()
        {
            // A returning player (the first start's story already seen); the lobby scene's station and the gameplay
            // scene's galaxy placed as those scenes hold them; a tester held by the first scene, set for one jump.
            Start();
            LobbyTests.PlaceLobbyStation();
            ScenePrefabs = new[] { "Galaxy/GalaxyHexGridGeneration", "Galaxy/GalaxyHexCellDiscoveryTracker", "Galaxy/GalaxySpaceJumpManager" };
            // Only additive loads, or the gameplay scene by name, get their content placed;
            // ScenePrefabs above lists the galaxy prefabs for that content.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (mode == LoadSceneMode.Additive || scene.name == SceneDataManager.Instance.GameplaySceneName) PlaceSceneContent(scene, mode);
            };
            GlobalProgressionManager progression = AccountReferenceManager.Instance.GlobalProgressionManager;
            progression.SetDidShowStartingCinematic(true);
            progression.UpdateSeenDialogID("LobbyWelcome");
            var states = new List<string>();
            Run(1);
            // MaxJumpCount is 1, matching the single Hub visit in the expected state list.
            new GameObject("GameCycleTester").AddComponent<GameCycleTester>().MaxJumpCount = 1;
            // Substring(9) drops the nine characters of "GameState", so GameStateLobby is recorded
            // as Lobby.
            GameLogic.Instance.OnStateChanged.AddListener((from, to) => states.Add(to.GetType().Name.Substring(9)));

            // Space at frame 30, the developer panel keys from frame 40, and F2 at frame 60 starts
            // the tester.
            Run(69, "Space@30," + OpenDeveloperPanel(40) + ",F2@60");
            // Single frames run until two phases have passed, bounded at 900 so a stalled tester
            // fails the test instead of hanging it.
            for (int i = 0; i < 900 && (GameCycleTester.RawInstance.PhaseCount < 2); i++) Run(1);
            Run(1);
            Assert.Equal(new[] { "Menu", "Loading", "Lobby", "Loading", "Playing", "Hub", "Playing", "Paused", "Loading", "Lobby" }, states);
            // The developer panel's cycle counter reads 2 after the two phases.
            Assert.Equal("2", DeveloperOptions.Instance.CyclesText.text);
            PlayerData player = PlayerReferenceManager.Instance.GetPlayer(0);
            Assert.Equal("Pilot", player.SessionData.PlayerAvatarDataID);
            Assert.Equal("Renegade", player.SessionData.PlayerShipDataID);

            // F2 on the next frame stops the tester and hides its counter; 120 further frames then
            // pass with the game still in the lobby.
            Run(2, "F2@" + (Time.frameCount + 1));
            Assert.False(GameCycleTester.RawInstance.IsRunning);
            Assert.False(DeveloperOptions.Instance.CyclesText.enabled);
            Run(120);
            Assert.IsType<GameStateLobby>(GameLogic.Instance.CurrentState);
        }

        [Fact]
        public void F5TravelsBetweenTheBiomesOfItsListEachTimePlayStarts()
        {
            StartGalaxy(150);
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            var biomes = new List<string>();
            GameLogic.Instance.OnStateChanged.AddListener((from, to) =>
            {
                // Each entry into Playing records the biome then current, so the list shows the
                // order in which the tester travelled.
                if (to is GameStatePlaying) biomes.Add(GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.BiomeID);
            });

            int f = Time.frameCount;
            // Key times are taken relative to the current frame count, because StartGalaxy has
            // already run frames.
            Run(40, OpenDeveloperPanel(f + 2) + ",F5@" + (f + 22));
            // Waits up to 1200 frames for two starts of play.
            for (int i = 0; i < 1200 && biomes.Count < 2; i++) Run(1);

            Assert.Equal(new[] { "Purple", "Green" }, biomes);
            Run(2, "F5@" + (Time.frameCount + 1));
            // A second F5 disables the devops cycle tester.
            Assert.False(GameplayDevopsCycleTester.Instance.enabled);
        }

        [Fact]
        public void TheTestBehavioursRunTheirChecksWhenTheirKeysArePressed()
        {
            PlayerInterface player = StartRun();
            Test_SafeEventPerformance safeEvents = Place<Test_SafeEventPerformance>(t => { });
            // CheckCount sets how many coroutines the coroutine check starts, here 50.
            Test_CoroutinePerformance coroutines = Place<Test_CoroutinePerformance>(t => t.CheckCount = 50);
            Test_ToggleInvulnerableOverride invulnerable = Place<Test_ToggleInvulnerableOverride>(t => t.Entity = player.PlayerEntity);
            Test_MusicPlayCrossfade music = Place<Test_MusicPlayCrossfade>(t => t.PlayDataMusic = new List<AudioClipPlayData>
                { Resources.Load<AudioClipPlayData>("Audio/PlayData/MusicA"), Resources.Load<AudioClipPlayData>("Audio/PlayData/MusicB") });
            AudioMusicManager musicManager = AudioRuntimeManager.Instance.MusicManager;
            Assert.Equal("MusicA", musicManager.AudioSources[musicManager.CurrentPlayingIndex].clip.name);

            Run(2, "Alpha1@121,Alpha3@122");
            Assert.Equal(4 * safeEvents.CheckCount, safeEvents.count);
            // Alpha1 starts 50 coroutines, each counting once: the check resets the count.
            Assert.Equal(0, coroutines.count);
            Run(1, "Alpha1@123,Alpha2@123");
            // After the reset check and a new start on the same frame, the count reaches 100,
            // twice the CheckCount of 50.
            Assert.Equal(100, coroutines.count);

            // R toggles the override on the entity set above, so two presses two frames apart turn
            // it on and then off.
            Run(2, "R@124");
            Assert.True(player.PlayerEntity.IsInvulnerableOverride);
            Run(2, "R@126");
            Assert.False(player.PlayerEntity.IsInvulnerableOverride);

            // F9 moves to the next entry, MusicB, and after 40 frames of crossfade the manager's
            // playing source holds it; F7 goes back to index 0.
            Run(40, "F9@128");
            Assert.Equal(1, music.CurrentIndex);
            Assert.Equal("MusicB", musicManager.AudioSources[musicManager.CurrentPlayingIndex].clip.name);
            Run(2, "F7@168");
            Assert.Equal(0, music.CurrentIndex);
        }
    }
}
