using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Bosses: reached through a boss gate, fought through their states, leaving a portal to the next biome.</summary>
    public class BossTests : GalaxyWorld
    {
        private static BaseGameSubstate Substate { get { return GameLogic.Instance.GetState<GameStatePlaying>().CurrentState; } }

        [Fact]
        public void ABossStartingAtALaterStateShowsThatStatesObjectsAndKeepsItsBarBound()
        {
            PlayerInterface player = StartRun();
            GameObject phased = Place("Bosses/PhasedBoss", player.Position + new Vector3(0, 10));
            phased.GetComponent<BossStateManager>().ActiveStateIndex = 1;
            Run(2);
            Assert.IsType<BossFightPlayingSubstate>(Substate);
            Assert.Same(phased.GetComponentInChildren<EnemyEntity>(), CommonUIManager.Instance.Get<BossStatDisplayDataManager>().CurrentlyBound);
            Assert.True(phased.transform.Find("Core").gameObject.activeSelf);
            Assert.False(phased.transform.Find("Armor").gameObject.activeSelf);
        }

        [Fact]
        public void ABossWakesWhenHitRunsItsPhasesWithItsBarAndLeavesThePortalToTheNextBiome()
        {
            ScenePrefabs = new[] { "Galaxy/GalaxyHexGridGeneration", "Galaxy/GalaxyHexCellDiscoveryTracker" };
            StartGalaxy(150);
            GalaxyBossAreaManager area = GalaxyBossAreaManager.Instance;
            Assert.False(area.InactiveBossInstance.activeSelf);

            // The boss waits in its situation in the boss sector; the boss gate records the biome after the boss and takes the players to the boss,
            // which wakes up inactive: no boss fight yet.
            Place("Portals/BossGate", Player.Position);
            Run(320, "E@155,E@200");
            Assert.Equal("Purple", GalaxyProgressRuntimeManager.Instance.NextGalaxyData.BiomeID);
            Assert.Equal(area.ArrivalPositionGroup.transform.position, Player.Position);
            Assert.True(area.InactiveBossInstance.activeSelf);
            Assert.IsType<NormalPlayingSubstate>(Substate);
            // The awake boss draws the camera back to its own distance.
            Assert.Equal(-30f, CameraManager.Instance.BaseZDistance);
            Assert.Equal(-30f, CameraManager.Instance.CameraTransform.position.z, 2);

            // Hit: the first phase fires, the boss fight substate shows the bar bound to the boss.
            EnemyEntity boss = (EnemyEntity)area.BossEnemyEntity;
            boss.ChangeHealth(-10);
            Run(2);
            Assert.IsType<BossFightPlayingSubstate>(Substate);
            BossStatDisplayDataManager bar = CommonUIManager.Instance.Get<BossStatDisplayDataManager>();
            Assert.Same(boss, bar.CurrentlyBound);
            Assert.Equal(90f, bar.HealthSlider.Slider.value);
            Assert.True(boss.GetComponent<EnemyWeaponSystemManager>().IsShooting);

            // After its duration the next phase lays its mines.
            Run(90);
            Assert.False(boss.GetComponent<EnemyWeaponSystemManager>().IsShooting);
            Assert.Equal(3, area.InactiveBossInstance.transform.Find("Mines").childCount);

            // Dead: back to the normal substate, the bar unbound, the portal to the next biome at the boss.
            boss.ChangeHealth(-200);
            Run(2);
            Assert.IsType<NormalPlayingSubstate>(Substate);
            Assert.Null(bar.CurrentlyBound);
            PortalBehaviour portal = Object.FindObjectsOfType<PortalBehaviour>().Single(p => p.name.StartsWith("BossPortal"));
            Assert.True(portal.IsEnteringNextGalaxy);
            Assert.Equal(boss.transform.position + new Vector3(0, 5, 0), portal.transform.position);

            // A boss whose phases follow its health: switched to the fight at once, the next phase
            // at half health, and the portal once defeated.
            GameObject phased = Place("Bosses/PhasedBoss", Player.Position + new Vector3(0, 10));
            Run(2);
            BossStateManager manager = phased.GetComponent<BossStateManager>();
            Assert.IsType<BossFightPlayingSubstate>(Substate);
            EnemyEntity phasedEntity = phased.GetComponentInChildren<EnemyEntity>();
            // Its music: the intro on arrival, then the loop, faded out once it is defeated.
            AudioSource intro = phased.transform.Find("Music/Intro").GetComponent<AudioSource>(), loop = phased.transform.Find("Music/Loop").GetComponent<AudioSource>();
            Assert.Equal(new[] { "BossIntro" }, intro.OneShotsPlayed.Select(c => c.name));
            Assert.False(loop.isPlaying);
            phasedEntity.ChangeHealth(-40);
            Run(40);
            Assert.Equal(0, manager.ActiveStateIndex);
            Assert.True(loop.isPlaying && loop.loop && loop.clip.name == "BossLoop");
            // Its receiver stops a shot at the step of the next phase: far more damage than its health leaves it at half.
            Hit("BlasterBullet", Player, phased.GetComponent<EnemyInterface>(), 100f);
            Assert.Equal(50f, phasedEntity.Health);
            Run(40);
            Assert.Equal(1, manager.ActiveStateIndex);
            Assert.True(phased.transform.Find("Core").gameObject.activeSelf);
            Assert.False(phased.transform.Find("Armor").gameObject.activeSelf);
            phasedEntity.ChangeHealth(-50);
            Run(40);
            Assert.Equal(2, manager.ActiveStateIndex);
            Assert.Equal(2, Object.FindObjectsOfType<PortalBehaviour>().Count(p => p.name.StartsWith("BossPortal")));
            Assert.True(loop.volume < 1f);
            Run(30);
            Assert.False(loop.isPlaying);
        }
    }
}
