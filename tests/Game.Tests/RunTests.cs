/*
 * Each test starts a run through the inherited StartRun (a pad player when given 1, the keyboard
 * player otherwise) and drives it with Run(frames, keys). The key script names keys, or pad
 * controls with a value, at absolute frame numbers or over frame ranges, so presses line up with
 * Time.frameCount across consecutive Run calls. The tests then check the run through the game's
 * singletons (GameLogic's state, RunManager, PlayerReferenceManager, CameraManager), the pools and
 * Time.timeScale. Most scripts begin at frame 121, so StartRun evidently leaves the game at frame
 * 120.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>A run started as a developer starts one: the gameplay scene first, the keyboard player added by its invoker.</summary>
    public class RunTests : CombatWorld
    {
        [Fact]
        public void LoadingSpawnsTheKeyboardPlayerWithShipAndPilotAndStartsTheRun()
        {
            PlayerInterface player = StartRun();

            // Right after loading, the run is live at normal speed, in the purple biome, with 10
            // inactive projectiles already waiting in the pool.
            Assert.True(RunManager.IsInRun);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Purple", GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID);
            Assert.Equal(10, Utilities.Pool.Instance.transform.Cast<Transform>().Count(t => t.GetComponent<ProjectileBehaviour>() != null && !t.gameObject.activeSelf));
            PlayerData data = PlayerReferenceManager.Instance.GetPlayer(0);
            Assert.True(data.SessionData.IsKeyboardPlayer);
            // The ship spawns at (4, 2), and the camera starts on it.
            Assert.Equal(new Vector2(4, 2), (Vector2)player.Position);
            Assert.Equal(120f, player.PlayerEntity.HealthMax);
            Assert.Equal("WD_Blaster", (player.WeaponSystemManager.ActiveWeaponSystem as ComponentWeaponSystem).Definition.ID);
            Assert.Equal(new Vector2(4, 2), (Vector2)CameraManager.Instance.MyCamera.transform.position);
            SpriteRenderer engine = player.GetComponentInChildren<PlayerEngineController>().GetComponentInChildren<SpriteRenderer>();
            // Only the red channel is compared: the engine sprite carries the first trail colour's
            // red.
            Assert.Equal(ShipDataManager.Instance.ShipTrailColors[0].r, engine.color.r);
        }

        [Fact]
        public void TheShipMovesAimsBoostsAndInteractsFromKeyboardAndMouseWithinTheCameraBounds()
        {
            PlayerInterface player = StartRun();
            int boosts = 0;
            player.EntityMovement.OnEntityBoost.AddListener(() => boosts++);

            // W is held from frame 121 to 149, so thrust lasts 29 of these 30 frames and the ship
            // ends above y = 3, still rising.
            Run(30, "W@121-149");
            Assert.True(player.Position.y > 3f && player.EntityMovement.Rigidbody.velocity.y > 0f);

            // With the mouse at the right edge, halfway up, the aim points right. x > 0.9 ×
            // magnitude keeps it within about 26° of +x.
            StandIn.SetMousePosition(new Vector3(Screen.width, Screen.height / 2f, 0));
            // The script is passed to each Run call, so W reappears with its old range, which has
            // already passed. Space lands on frame 151, inside these two frames (151 and 152), and
            // must produce exactly one boost.
            Run(2, "W@121-149,Space@151");
            Assert.Equal(1, boosts);
            Assert.True(PlayerReferenceManager.Instance.DidDashInCurrentGalaxy);
            Assert.True(player.PlayerWeaponSystemManager.AimDirection.x > 0.9f * player.PlayerWeaponSystemManager.AimDirection.magnitude);

            Run(45);
            GameObject terminal = Place("Props/Terminal", player.Position + Vector3.up);
            // The frames so far run 121–152, then 45 more to 197; this Run covers 198–212, so E at
            // 205 falls inside it. The interaction leaves the terminal with no children.
            Run(15, "E@205");
            Assert.Equal(0, terminal.transform.childCount);

            // The camera held still (as a scripted camera does), the ship stops at the view's edge.
            CameraManager.Instance.HardPositionOverrideVector = CameraManager.Instance.TranslationTransform.position;
            // Pinning the camera stops it following the ship. D is held across this whole Run
            // (213–452), and the ship must end between 0.5 below and 0.2 past the restriction
            // rectangle's right edge.
            CameraManager.Instance.HardPositionOverride = true;
            Run(240, "D@213-452");
            Rect bounds = PlayerMovementRestrictionManager.Instance.RestrictionRect;
            Assert.InRange(player.Position.x, bounds.xMax - 0.5f, bounds.xMax + 0.2f);
        }

        [Fact]
        public void FiringRunsTheWeaponStatesAndDespawnsItsPooledBullets()
        {
            PlayerInterface player = StartRun();
            ComponentWeaponSystem weapon = (ComponentWeaponSystem)player.WeaponSystemManager.ActiveWeaponSystem;
            // The blaster's muzzle: its sound and particles per shot, its aiming line hidden while reloading.
            LineRenderer line = weapon.GetComponentInChildren<ComponentWeaponSystemMuzzleLine>().Line;
            ParticleSystem particles = weapon.GetComponentInChildren<ComponentWeaponSystemMuzzleParticle>().ParticleSystem;
            // Before any shot, the aiming line's far point sits at the origin.
            Assert.Equal(Vector3.zero, line.GetPosition(1));
            var states = new System.Collections.Generic.List<ComponentWeaponSystem.WeaponSystemState>();
            // On every state change the listener checks that the line is hidden exactly when the
            // new state is Reloading.
            weapon.OnStateChanged.AddListener((from, to) => { states.Add(to); Assert.Equal(to != ComponentWeaponSystem.WeaponSystemState.Reloading, line.gameObject.activeSelf); });
            int shots = 0;
            weapon.OnShotFiredEvent.AddListener(() => shots++);

            // Holding Mouse0 for frames 121–150 yields 2 to 4 shots. Each shot emits one muzzle
            // particle, plays the blaster sound, and stretches the aiming line to the bullet's
            // projected travel distance (checked to 3 decimals).
            Run(30, "Mouse0@121-150");
            Assert.True(weapon.IsShooting);
            Assert.InRange(shots, 2, 4);
            Assert.Equal(shots, particles.particleCount);
            Assert.Contains("BlasterShot", AudioRuntimeManager.Instance.GetAudioSourceRuntimeByID("SFX_Group_ToSlider").AudioSource.OneShotsPlayed.Select(c => c.name));
            Assert.Equal(weapon.Pool.Prefab.ProjectedBulletTravelDistance, line.GetPosition(1).x, 3);
            AbstractBullet[] flying = BulletFactory.Instance.GetComponentsInChildren<AbstractBullet>();
            Assert.NotEmpty(flying);
            // Every bullet in flight belongs to the weapon's own pool.
            Assert.All(flying, b => Assert.Same(weapon.Pool, b.MyPool));
            Assert.Contains(ComponentWeaponSystem.WeaponSystemState.Clipping, states);
            Assert.Contains(ComponentWeaponSystem.WeaponSystemState.Reloading, states);
            Assert.Contains(ComponentWeaponSystem.WeaponSystemState.Bursting, states);

            // The script's frames are already past, so nothing is pressed. Within 60 frames
            // shooting stops, the line hides, and every bullet has gone back from the bullet
            // factory.
            Run(60, "Mouse0@121-150");
            Assert.False(weapon.IsShooting);
            Assert.False(line.gameObject.activeSelf);
            Assert.Empty(BulletFactory.Instance.GetComponentsInChildren<AbstractBullet>());
        }

        [Fact]
        public void APadPlayerSwitchesWeaponAndPartsByInputChargesAndSpendsDurability()
        {
            // Pads come before the keyboard in the invoker's device order: the pad is player 0.
            PlayerInterface pad = StartRun(1);
            // StartRun(1) yields one pad, and player 0 is not the keyboard player.
            Assert.False(PlayerReferenceManager.Instance.GetPlayer(0).SessionData.IsKeyboardPlayer);
            PlayerWeaponComponentManager parts = pad.PlayerWeaponComponentManager;
            // Parts picked up during the run go to the shared pool.
            SharedPlayerWeaponComponentManager shared = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager;
            // The charger and the rapid part are put in the shared pool before the D-pad presses
            // at frames 125, 130 and 135. Those presses end with the charger active, slot 0
            // selected and holding the rapid part, which is the weapon's only component.
            shared.AddWeaponDefinition(WeaponComponentManager.Instance.GetDefinitionByID("WD_Charger"));
            shared.AddWeaponComponent(WeaponComponentManager.Instance.GetComponentByID("WC_Rapid"));

            Run(20, "Pad1.DPadUp@125,Pad1.DPadRight@130,Pad1.DPadUp@135");
            ComponentWeaponSystem weapon = (ComponentWeaponSystem)pad.WeaponSystemManager.ActiveWeaponSystem;
            Assert.Equal("WD_Charger", weapon.Definition.ID);
            Assert.Equal(0, parts.SelectedSlotIndex);
            Assert.Equal("WC_Rapid", parts.WeaponComponentSlots[0].WeaponComponentReference.ID);
            Assert.Equal("WC_Rapid", weapon.Components.Single().ID);

            float charged = -1f;
            weapon.OnEndCharging.AddListener((w, factor) => charged = factor);
            // This Run ends at frame 220, the trigger's last held frame. Charge is full, but
            // OnEndCharging has not fired, so charged keeps its -1 sentinel.
            Run(80, "Pad1.RightTrigger=1@141-220");
            Assert.True(weapon.IsShooting);
            Assert.Equal(1f, weapon.ChargeFactor);
            Assert.Equal(-1f, charged);
            // Past frame 220 the trigger is released, ending the charge with factor 1.
            Run(30, "Pad1.RightTrigger=1@141-220");
            Assert.Equal(1f, charged);
            // The weapon definition and the part each lose 3 of their 50 durability.
            Assert.Equal(50 - 3, parts.WeaponDefinitionSlot.WeaponDefinitionInstance.DurabilityRemaining);
            Assert.Equal(50 - 3, parts.WeaponComponentSlots[0].WeaponComponentInstance.DurabilityRemaining);
        }

        [Fact]
        public void PauseResumesRestartsAndEndsTheRunToTheLobby()
        {
            StartRun();
            // Escape pauses: the state is Paused, time is frozen, and RunManager reports the
            // pause.
            Run(10, "Escape@121");
            Assert.IsType<GameStatePaused>(GameLogic.Instance.CurrentState);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(RunManager.IsPaused);

            // Return at frame 131 takes the pause menu's first option and resumes at normal speed.
            Run(10, "Return@131");
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.Equal(1f, Time.timeScale);

            int runs = 0;
            RunManager.OnRunStarted.AddListener(() => runs++);
            // Escape, one Down and Return pick the second option. The run starts again,
            // OnRunStarted fires exactly once, and play continues.
            Run(160, "Escape@141,DownArrow@145,Return@150");
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.Equal(1, runs);

            // Three Downs reach the fourth option. It asks to confirm, answered by Left then
            // Return, and the run ends into loading. A further 100 frames reach the lobby scene.
            Run(40, "Escape@301,DownArrow@305,DownArrow@307,DownArrow@309,Return@315,LeftArrow@325,Return@330");
            Assert.IsType<GameStateLoading>(GameLogic.Instance.CurrentState);
            Assert.False(RunManager.IsInRun);
            Run(100);
            Assert.Equal("LobbyScene", SceneManager.GetActiveScene().name);
            // A first lobby entry plays the starting cinematic, which then hands over to the lobby.
            Assert.IsType<GameStateLobby>(GameLogic.Instance.GetState<GameStateCinematic>().OverrideNextGameState);
        }

        [Fact]
        public void AGameplayTriggerOnAnObjectDisabledWhilePausedFiresOncePlayResumes()
        {
            StartRun();
            int fired = 0;
            // Place<T> lets the lambda configure the trigger. It is set to fire on being disabled
            // and counts its firings.
            var trigger = Place<Belvaren.Systems.TriggerEffect.OnActiveStatusGameplayChangedTrigger>(t =>
            {
                t.Type = Belvaren.Systems.TriggerEffect.OnActiveStatusChangedTrigger.ChangeType.Disabled;
                t.OnTrigger = new Belvaren.Systems.TriggerEffect.AbstractTrigger.TriggerEvent();
                t.OnTrigger.AddListener(go => fired++);
            });
            Run(10, "Escape@121");
            // Disabling the trigger while paused fires nothing yet.
            trigger.gameObject.SetActive(false);
            Assert.Equal(0, fired);

            Run(10, "Return@131");
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            // Resuming delivers the disable exactly once.
            Assert.Equal(1, fired);
        }

        [Fact]
        public void PauseMainMenuAsksThenEndsTheRunToTheMenu()
        {
            StartRun();
            // Four Downs reach the fifth pause option. Its confirmation (Left, Return) ends the
            // run, and the main menu scene loads.
            Run(160, "Escape@121,DownArrow@125,DownArrow@127,DownArrow@129,DownArrow@131,Return@135,LeftArrow@145,Return@150");
            Assert.False(RunManager.IsInRun);
            Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheMinimapInputOpensTheHubWithTimeFrozenAndBackReturns()
        {
            StartRun();
            // Credits and key count are set before opening, so the hub's texts can be checked
            // against 42 and 2.
            PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits = 42;
            PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount = 2;
            // Tab opens the hub with time frozen. Escape at frame 131 returns to play at normal
            // speed.
            Run(10, "Tab@121");
            GameStateHub hub = Assert.IsType<GameStateHub>(GameLogic.Instance.CurrentState);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("2", hub.KeyCountUIText.text);
            Assert.Equal("42", hub.MoneyUIText.text);

            Run(10, "Escape@131");
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void HealthRunningOutEndsTheRunAsALossAndTheDeathScreenRetriesOrGoesToTheMenu()
        {
            PlayerInterface player = StartRun();
            RunManager.RunResult? result = null;
            RunManager.OnRunEnded.AddListener(r => result = r);
            // 1000 damage is far past the 50 shield plus 120 health, and one frame is enough to
            // reach AllPlayersDead. OnRunEnded reports a Lose, and player 0 is marked Dead.
            player.PlayerEntity.ChangeHealth(-1000f);
            Run(1);
            Assert.True(player.PlayerEntity.Health <= 0f);
            Assert.IsType<GameStateAllPlayersDead>(GameLogic.Instance.CurrentState);
            Assert.Equal(RunManager.RunResult.Lose, result);
            Assert.Equal(PlayerData.PlayerState.Dead, PlayerReferenceManager.Instance.GetPlayer(0).SessionData.State);

            // Return at frame 280 on the death screen retries: the run is live again and player 0
            // is Alive.
            Run(300, "Return@280");
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Assert.True(RunManager.IsInRun);
            Assert.Equal(PlayerData.PlayerState.Alive, PlayerReferenceManager.Instance.GetPlayer(0).SessionData.State);

            // The developer panel's kill.
            PlayerReferenceManager.Instance.ForceKillPlayer(0);
            // After the forced kill at frame 421, two Downs and Return (frames 570–580) pick the
            // death screen's third option, which leads to the main menu.
            Run(260, "DownArrow@570,DownArrow@572,Return@580");
            Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);
        }

        [Fact]
        public void TheDeveloperPanelsForcedWinEndsTheRunAsAWinAndContinuesToTheLobby()
        {
            StartRun();
            RunManager.RunResult? result = null;
            RunManager.OnRunEnded.AddListener(r => result = r);
            // What the developer panel's win button does.
            GameLogic.Instance.ChangeState<GameStateWin>();
            // ChangeState runs synchronously: the Win result and the win title are in place
            // without a frame passing. Return at frame 280 then continues to the lobby.
            Assert.Equal(RunManager.RunResult.Win, result);
            GameStateWin win = Assert.IsType<GameStateWin>(GameLogic.Instance.CurrentState);
            Assert.Equal(GalaxyProgressDataManager.Instance.WinGameTitleText, win.TitleText.text);

            Run(300, "Return@280");
            Assert.Equal("LobbyScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheCameraFollowsShakesAndDamageRumblesTheBoundPad()
        {
            PlayerInterface pad = StartRun(1);
            Transform camera = CameraManager.Instance.TranslationTransform;
            float padX = pad.Position.x, cameraX = camera.position.x;
            // The left stick is held right for frames 121–170. The ship moves more than 2 units,
            // and the camera follows by more than 1.
            Run(60, "Pad1.LeftStickX=1@121-170");
            Assert.True(pad.Position.x > padX + 2f);
            Assert.True(camera.position.x > cameraX + 1f);

            // A drone shot down shakes the camera from where it died (it has come from 12 units off to 3, past
            // the shake's reach and back), by the settings' scale, which fresh settings take from the defaults;
            // setting 0 stops a running shake.
            Transform shake = CameraShakeManager.Instance.transform;
            void ShootDownADrone()
            {
                // The drone gets one frame at 12 units before it is moved to 3 and killed by a
                // 100-damage blaster hit. A shake shows 6 frames later and has died out after 60.
                EnemyInterface drone = Place("Enemies/Drone", pad.Position + new Vector3(12, 0)).GetComponent<EnemyInterface>();
                Run(1);
                drone.ObjectTransform.position = pad.Position + new Vector3(3, 0);
                Hit("BlasterBullet", pad, drone, 100f);
            }
            ShootDownADrone();
            Run(6);
            Assert.NotEqual(Vector3.zero, shake.localPosition);
            Run(60);
            // At half scale, the shake's offset stays between 0.001 and StrengthCeiling times the
            // scaled shake value.
            RuntimeGameplaySettings.Instance.SetCameraShakeScaleNormalized(0.5f);
            ShootDownADrone();
            Run(6);
            Assert.InRange(shake.localPosition.magnitude, 0.001f, CameraShakeManager.Instance.StrengthCeiling * RuntimeGameplaySettings.Instance.CameraShakeScaleValue);
            Run(60);
            Assert.Equal(Vector3.zero, shake.localPosition);
            ShootDownADrone();
            Run(3);
            Assert.NotEqual(Vector3.zero, shake.localPosition);
            // Setting the scale to 0 zeroes the running shake at once, without a frame passing.
            RuntimeGameplaySettings.Instance.SetCameraShakeScaleNormalized(0f);
            Assert.Equal(Vector3.zero, shake.localPosition);

            // A 2-damage enemy bullet sets pad 0's left motor vibrating within 2 frames, and it
            // stops within 60.
            Hit("EnemyBullet", null, pad, 2f);
            Run(2);
            Assert.True(XInputDotNetPure.StandInPads.LastVibration(0).Left > 0f);
            Run(60);
            Assert.Equal(0f, XInputDotNetPure.StandInPads.LastVibration(0).Left);
        }
    }
}
