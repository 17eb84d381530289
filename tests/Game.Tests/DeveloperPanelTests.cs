/*
 * Tests for the developer panel, which opens with F11 only after the typed password and then
 * offers hotkeys and tabbed panels. The tests first open it from the menu and a run, and check
 * that a wrong key in the password keeps it closed. The rest press panel buttons directly through
 * their onClick events and assert the effect on credits, keys, time scale, players, pickups and
 * galaxy travel. Some of these checks pass through frames so that state changes and spawned
 * objects take effect. The galaxy test uses the minimap tab to override the space jump and kill a
 * sector's enemies.
 */
using System.Linq;
using StatSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The developer panel: GameplaySettings' password (P, A, S, S, W, O, R, D) then F11, from the menu or in a run; its hotkeys and tabs.</summary>
    public class DeveloperPanelTests : GalaxyWorld
    {
        /// <summary>
        /// Prefix that the menu tests put before their own key entries; its trailing comma lets the
        /// next entry follow directly.
        /// </summary>
        private const string ToMenu = "Space@30,";

        [Fact]
        public void F11OpensThePanelOnlyAfterThePasswordAndAWrongKeyStartsItOver()
        {
            Start();
            // The X at frame 46 breaks the password, so the F11 at 62 opens nothing and no
            // DeveloperOptions exists yet.
            Run(70, ToMenu + "F11@40,P@42,A@44,X@46,S@48,S@50,W@52,O@54,R@56,D@58,F11@62");
            Assert.Null(DeveloperOptions.RawInstance);

            // The whole password is typed again from frame 72 with no wrong key, so the F11 at 90
            // opens the panel with the first tab shown.
            Run(30, "P@72,A@74,S@76,S@78,W@80,O@82,R@84,D@86,F11@90");
            DeveloperOptions options = Object.FindObjectOfType<DeveloperOptions>();
            Assert.NotNull(options);
            Assert.True(options.CanvasGameObject.activeSelf);
            Assert.True(options.PanelList[0].gameObject.activeSelf);
            Assert.False(options.PanelList[1].gameObject.activeSelf);
            // The FPS display needs frames to count before its text holds a rate.
            Run(30);
            FPSDisplay fps = options.GetComponentInChildren<FPSDisplay>();
            Assert.Equal("60.00", fps.Text.text);

            // F11 hides the panel's canvas again, and F12 turns off the FPS counter and its own
            // canvas.
            Run(10, "F11@135,F12@137");
            Assert.False(options.CanvasGameObject.activeSelf);
            Assert.False(fps.Counter.enabled);
            Assert.False(fps.Canvas.enabled);
        }

        [Fact]
        public void TheHotkeysAndTheTabsActionsWorkFromTheMenu()
        {
            Start();
            Run(60, ToMenu + OpenDeveloperPanel(40));
            DeveloperOptions options = DeveloperOptions.Instance;

            // After these two keys the gameplay UI is hidden, the info display's canvas is off,
            // and the panel canvas's sorting order is the asserted value.
            Run(10, "K@62,F9@64");
            Assert.False(RuntimeGameplaySettings.Instance.ShowGameplayUI);
            Assert.False(InfoDisplayManager.Instance.MainCanvas.enabled);
            Assert.Equal(32665, options.Canvas.sortingOrder);

            // Activating one tab hides the others, so only the second panel stays active.
            options.PanelList[1].ActivationButton.onClick.Invoke();
            Assert.False(options.PanelList[0].gameObject.activeSelf);
            Assert.True(options.PanelList[1].gameObject.activeSelf);
            // The galaxies tab holds one button per biome ID.
            Assert.Equal(GalaxyProgressDataManager.Instance.BiomeIDs.Count, options.PanelList[1].GetComponentsInChildren<Button>().Length);

            DeveloperPanelSharedPlayerGameplayProperties shared = (DeveloperPanelSharedPlayerGameplayProperties)options.PanelList[0];
            // Credits are read first so the add is checked as a difference: with 0 before, the
            // result is CreditsToAdd.
            int credits = PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits;
            shared.AddCreditsButton.onClick.Invoke();
            shared.AddKeyButton.onClick.Invoke();
            Assert.Equal(credits + shared.CreditsToAdd, PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits);
            Assert.Equal(1, PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount);
            shared.TakeAllCreditsButton.onClick.Invoke();
            Assert.Equal(0, PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits);

            // The toggle pauses the game, so Time.timeScale drops to 0.
            options.GetComponentInChildren<DeveloperTimeScale>().ButtonToggleTimeScale.onClick.Invoke();
            Assert.Equal(0f, Time.timeScale);
        }

        /// <summary>
        /// The tab is activated first because GetComponentsInChildren skips inactive children, and
        /// its buttons would not be found otherwise. First throws if no button carries the label.
        /// </summary>
        private static void Click(DeveloperPanel panel, string label)
        {
            panel.ActivationButton.onClick.Invoke();
            panel.GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<Text>().text == label).onClick.Invoke();
        }

        [Fact]
        public void InARunTheHotkeysAndTheTabsSpawnTravelAndActOnThePlayers()
        {
            // StartRun(1) gives one pad, so player 0 is the pad player and player 1 is the
            // keyboard player.
            PlayerInterface pad = StartRun(1);
            PlayerInterface keyboard = PlayerReferenceManager.Instance.GetPlayer(1).SessionData.Interface;
            Run(20, OpenDeveloperPanel(121) + ",I@139");
            DeveloperOptions options = DeveloperOptions.Instance;
            Assert.True(pad.PlayerEntity.IsInvulnerableOverride && keyboard.PlayerEntity.IsInvulnerableOverride);

            // A part, a weapon, an item and an ability spawned beside the first player, where the keyboard player's ship stands and takes them,
            // the item by interacting.
            Click(options.PanelList[3], "WC_Rapid");
            Click(options.PanelList[3], "WD_Charger");
            Click(options.PanelList[4], "Reinforced Hull");
            Click(options.PanelList[5], "PA_Afterburner");
            // Three spawned objects carry a PlayerPickupPuller at 5 units to the right of the
            // first player.
            Assert.Equal(3, Object.FindObjectsOfType<PlayerPickupPuller>().Count(p => p.transform.position == pad.Position + new Vector3(5, 0)));
            // The mechanics tab spawns a theme's object from the pool, one offset step past its spot beside the first player.
            Click(options.PanelList[7], "Marker");
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Marker" && t.position == pad.Position + new Vector3(15, 0));
            // The E press is set 30 frames after the current frame, because by now the frame count
            // depends on the frames already run.
            Run(60, "E@" + (Time.frameCount + 30));
            Assert.Equal("WC_Rapid", keyboard.PlayerWeaponComponentManager.WeaponComponentSlots[0].WeaponComponentReference.ID);
            Assert.Equal("WD_Charger", keyboard.PlayerWeaponComponentManager.WeaponDefinitionSlot.WeaponDefinitionReference.ID);
            Assert.Equal("IT_ReinforcedHull", keyboard.ItemManager.ItemSlotDictionary[EquippableItemSlotType.Hull].Item.ID);
            Assert.True(keyboard.PassiveAbilityController.HasAbility("PA_Afterburner"));

            // The players tab acts on the selected first player: vulnerable again, fully damaged to down; Special revives it.
            DeveloperPanelBasicStatEntityOptions players = (DeveloperPanelBasicStatEntityOptions)options.PanelList[2];
            players.ActivationButton.onClick.Invoke();
            // Only the selected first player loses invulnerability, while the keyboard player
            // keeps it.
            players.ButtonInvulnerableFalse.onClick.Invoke();
            Assert.False(pad.PlayerEntity.IsInvulnerableOverride);
            Assert.True(keyboard.PlayerEntity.IsInvulnerableOverride);
            players.ButtonFullyDamagePlayer.onClick.Invoke();
            // One frame passes so that the damage takes the player down.
            Run(1);
            PlayerData first = PlayerReferenceManager.Instance.GetPlayer(0);
            Assert.Equal(PlayerData.PlayerState.Down, first.SessionData.State);
            Run(2, "Pad1.RightShoulder@" + (Time.frameCount + 1));
            Assert.Equal(PlayerData.PlayerState.Alive, first.SessionData.State);

            // Forget Player with both selected moves each ship once, by the slider's distance along its facing.
            players.TogglesPerPlayer[1].isOn = true;
            PlayerInterface[] both = { pad, keyboard };
            // Expected spots are each ship's current position plus its facing, transform.right,
            // times the slider's distance.
            Vector2[] before = both.Select(p => p.EntityMovement.Rigidbody.position + (Vector2)p.EntityMovement.Rigidbody.transform.right * players.SliderRestuckRepositionDistance.value).ToArray();
            players.ButtonForgetPlayer.onClick.Invoke();
            // Zip pairs each player (First) with its expected spot (Second).
            Assert.All(both.Zip(before), p => Assert.True(Vector2.Distance(p.Second, p.First.EntityMovement.Rigidbody.position) < 0.001f));
            // Deselecting the second player lets the later kill act only on the first.
            players.TogglesPerPlayer[1].isOn = false;

            // The galaxies tab travels to the chosen biome's galaxy.
            Click(options.PanelList[1], "Go To Tutorial");
            // The travel to the chosen biome's galaxy takes these frames before play resumes.
            Run(150);
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.Equal(1, GalaxyProgressRuntimeManager.Instance.CurrentGalaxyIndex);
            Assert.Equal("Tutorial", GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID);

            // Killed from the players tab, the other plays on; the shared tab's win ends the run.
            players.ButtonKillPlayer.onClick.Invoke();
            Run(1);
            Assert.Equal(PlayerData.PlayerState.Dead, first.SessionData.State);
            // With the keyboard player still alive, the run stays in the playing state.
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);

            ((DeveloperPanelSharedPlayerGameplayProperties)options.PanelList[0]).WinButton.onClick.Invoke();
            // No frames are run, because the win button changes the state at once.
            Assert.IsType<GameStateWin>(GameLogic.Instance.CurrentState);
        }

        [Fact]
        public void InAGalaxyTheMinimapTabOverridesTheSpaceJumpAndKillsTheSectorsEnemies()
        {
            // The space jump manager is added to the scene prefabs so that the minimap tab has a
            // jump to override.
            ScenePrefabs = new[] { "Galaxy/GalaxyHexGridGeneration", "Galaxy/GalaxyHexCellDiscoveryTracker", "Galaxy/GalaxySpaceJumpManager" };
            StartGalaxy(150);
            GalaxySector sector = GalaxyHexGridGeneration.Instance.StartingSectorGet;
            // Both drones are placed near the starting sector's arrival cell, inside the player's
            // sector, which the kill button clears.
            EnemyEntity[] drones = { Place("Enemies/Drone", sector.ArriveCell.WorldPosition + new Vector3(25, 20)).GetComponentInChildren<EnemyEntity>(),
                Place("Enemies/Drone", sector.ArriveCell.WorldPosition + new Vector3(-25, 20)).GetComponentInChildren<EnemyEntity>() };
            // The password starts at frame 152, just after StartGalaxy(150) has run.
            Run(20, "P@152,A@154,S@156,S@158,W@160,O@162,R@164,D@166,F11@168");
            DeveloperPanelMinimap minimap = (DeveloperPanelMinimap)DeveloperOptions.Instance.PanelList[8];
            minimap.ActivationButton.onClick.Invoke();

            // Just arrived, the timed condition holds the jump back; the override lets it through, tinting its buttons, until turned off.
            GalaxySpaceJumpManager jump = GalaxySpaceJumpManager.Instance;
            string message;
            // Just after arrival the jump is held back.
            Assert.False(jump.GetCurrentJumpStatus(out message));
            minimap.ButtonOverrideSpaceJumpTrue.onClick.Invoke();
            Assert.True(jump.JumpStatus);
            Assert.Equal(minimap.ButtonColorOverrideOn, minimap.ButtonOverrideSpaceJumpTurnOffOverride.targetGraphic.color);
            minimap.ButtonOverrideSpaceJumpTurnOffOverride.onClick.Invoke();
            Assert.False(jump.JumpStatus);
            Assert.Equal(minimap.ButtonColorNeutral, minimap.ButtonOverrideSpaceJumpTrue.targetGraphic.color);

            // Both drones of the player's sector die.
            minimap.ButtonKillAllInSector.onClick.Invoke();
            // One frame passes so that the killed drones leave the sector's Enemy registrations.
            Run(1);
            Assert.All(drones, d => Assert.False(d.IsAlive));
            Assert.True(SectorRegistrationRuntimeManager.Instance.IsTagEmpty(sector.ID, "Enemy"));
        }
    }
}
