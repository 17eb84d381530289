/*
 * Places enemy prefabs near the player in the combat world and follows them frame by frame. It
 * covers drones that find, chase, aim at and shoot the player around a wall, and aggro that is
 * lost and regained along with its threat level. It also covers a drone body that stays a trigger
 * inside a rock, a nest that releases hunters after a delay, a bullet shield that blocks shots
 * from outside, and a spawner that reports once all it placed have died. Positions and frame
 * counts are set so each behaviour has happened by the time it is asserted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Enemies: spawners, perception and aggro, behaviour trees, pathfinding and steering.</summary>
    public class EnemyTests : CombatWorld
    {
        [Fact]
        public void ADronesTreeChasesAimsAndShootsThePlayerAlongAPathAroundAWall()
        {
            // A wall from y -2 to 6 stands between the player at (4, 2) and the drone at (13, 2).
            PlayerInterface player = StartRun(0, ("Props/Obstacle", new Vector2(8.5f, 2)));
            EnemyInterface drone = Place("Enemies/Drone", new Vector2(13, 2)).GetComponent<EnemyInterface>();
            AudioSource sfx = AudioRuntimeManager.Instance.GetAudioSourceRuntimeByID("SFX_Group_ToSlider").AudioSource;
            // The number of one-shots so far marks where this drone's own sounds begin in the
            // list.
            int sounds = sfx.OneShotsPlayed.Count;
            ParticleSystem exhaust = drone.transform.Find("Ship/Engine").GetComponent<ParticleSystem>();
            Assert.True(exhaust.emission.enabled);
            float shield = player.PlayerEntity.Shield, lowest = float.MaxValue;
            // Steps one frame at a time, for at most 200 frames, until the drone has passed x 7.5
            // onto the player's side of the wall.
            for (int i = 0; i < 200 && drone.Position.x > 7.5f; i++)
            {
                Run(1);
                // Between x 8 and 9 the drone is level with the wall, so its lowest y there shows
                // which way it went round.
                if (drone.Position.x > 8f && drone.Position.x < 9f) lowest = Mathf.Min(lowest, drone.Position.y);
                // On every frame, no collider on layer 10 (mask 1 << 10) may cover the drone's
                // centre.
                Assert.Null(Physics2D.OverlapPoint(drone.Position, 1 << 10));
            }

            Assert.Contains(player, drone.ScannerManager.Scan(0));
            Assert.Same(player, drone.EntityAggroManager.LastTarget);
            Assert.Same(player, drone.BehaviorTree.GetVariable("Target").GetValue());
            Assert.Equal(drone.DefaultEntityData.ThreatLevel, AggroManager.EngagedThreatLevel);
            // A lowest y below -2, the wall's lower end, shows the drone went round beneath the
            // wall and not through it.
            Assert.True(drone.Position.x < 7.5f && lowest < -2f);
            // The exhaust, which was on at the start, is off once the drone has come round.
            Assert.False(exhaust.emission.enabled);
            Run(60);
            Assert.True(drone.WeaponSystemManager.IsShooting);
            // The aim must be within 30 degrees of the direction to the player.
            Assert.True(Vector2.Angle(drone.WeaponSystemManager.AimDirection, player.Position - drone.Position) < 30f);
            Assert.True(player.PlayerEntity.Shield < shield);

            // Its audio: the engine loop while it drives; the cues on finding its target and on being hurt (its path keeps it off the wall).
            AudioSource engine = drone.transform.Find("Ship/EngineAudio").GetComponent<AudioSource>();
            Assert.True(engine.isPlaying && engine.clip.name == "Engine" && engine.volume > 0);
            drone.DestroyableStatEntity.ChangeHealth(-20);
            // Only names starting with Enemy are compared, in order: the target-found cue from the
            // chase, then the hurt cue from the 20-point hit.
            Assert.Equal(new[] { "EnemyTargetFound", "EnemyHurt" }, sfx.OneShotsPlayed.Skip(sounds).Select(c => c.name).Where(n => n.StartsWith("Enemy"))); // the ship's own sounds aside

            drone.DestroyableStatEntity.Kill();
            Run(1);
            // Killing the only engaged drone brings the engaged threat level back to 0 after one
            // frame.
            Assert.Equal(0f, AggroManager.EngagedThreatLevel);
        }

        [Fact]
        public void AGroupOfDronesSeesAndTargetsOnlyThePlayer()
        {
            PlayerInterface player = StartRun();
            EnemyInterface[] drones = new[] { 0, 2, 4 }.Select(y => Place("Enemies/Drone", new Vector2(12, y)).GetComponent<EnemyInterface>()).ToArray();
            // 30 frames give all three drones time to scan and pick a target.
            Run(30);

            // Each scan holds exactly the player and none of the drones beside it.
            Assert.All(drones, d => Assert.Equal(new TargetInterface[] { player }, d.ScannerManager.Scan(0)));
            Assert.All(drones, d => Assert.Same(player, d.EntityAggroManager.LastTarget));
        }

        [Fact]
        public void ADroneThatLosesItsAggroOnThePlayerEngagesAgainWithItsThreat()
        {
            PlayerInterface player = StartRun();
            EnemyInterface drone = Place("Enemies/Drone", new Vector2(12, 2)).GetComponent<EnemyInterface>();
            Run(30);
            Assert.Equal(drone.DefaultEntityData.ThreatLevel, AggroManager.EngagedThreatLevel);

            // The effect is fired straight at the player from a throwaway object, and the engaged
            // threat drops to 0 at once, before any frame passes.
            new GameObject().AddComponent<Belvaren.Systems.TriggerEffect.LoseAggroEffect>().Trigger(player.gameObject);
            Assert.Equal(0f, AggroManager.EngagedThreatLevel);
            // Within 30 frames the drone finds the player again, re-engages and adds its threat
            // back.
            Run(30);
            Assert.Same(player, drone.EntityAggroManager.LastTarget);
            Assert.Contains(drone.EntityAggroManager, AggroManager.EngagedAggroManagers);
            Assert.Equal(drone.DefaultEntityData.ThreatLevel, AggroManager.EngagedThreatLevel);
        }

        [Fact]
        public void ADroneSpawnedInsideARockStaysATriggerUntilItHasLeftIt()
        {
            // The rock's left side at x 13.3 overlaps the drone's body, which reaches to x 13.5.
            StartRun(0, ("Props/Obstacle", new Vector2(13.8f, 2)));
            EnemyInterface drone = Place("Enemies/Drone", new Vector2(13, 2)).GetComponent<EnemyInterface>();
            Collider2D body = drone.DamageReciever.GetComponentsInChildren<Collider2D>().Single(c => c.name.StartsWith("DroneCollider"));
            // The body starts as a trigger because it overlaps the rock when placed.
            Assert.True(body.isTrigger);
            Run(90);
            // After 90 frames the drone is clear of the rock's left side and its body is solid
            // again.
            Assert.True(drone.Position.x < 12f);
            Assert.False(body.isTrigger);
        }

        [Fact]
        public void AHunterNestSendsItsHuntersToThePlayerAfterItsTime()
        {
            PlayerInterface player = StartRun();
            Place("Enemies/HunterNest", new Vector2(60, 2));
            // For the first 280 frames after placement, the nest has released nothing.
            Run(280);
            Assert.Empty(Object.FindObjectsOfType<EnemyInterface>());

            Run(20);
            EnemyInterface[] hunters = Object.FindObjectsOfType<EnemyInterface>();
            Assert.Equal(2, hunters.Length);
            // On the circle around the player, on the side of the nest.
            Assert.All(hunters, h => Assert.InRange(Vector2.Distance(h.Position, player.Position), 8.9f, 9.1f));
            // Each hunter sits about 9 units from the player and more than 8 units to its right,
            // towards the nest at x 60.
            Assert.All(hunters, h => Assert.True(h.Position.x > player.Position.x + 8f));
        }

        [Fact]
        public void ABulletShieldEndsThePlayersShotsFromOutsideAndLetsThemThroughOnceThePlayerIsInside()
        {
            PlayerInterface player = StartRun();
            EnemyInterface turret = Place("Enemies/BeamTurret", player.Position + new Vector3(14, 0)).GetComponent<EnemyInterface>();
            Place("Enemies/BulletShield", turret.Position);
            StandIn.SetMousePosition(new Vector3(Screen.width, Screen.height / 2f, 0));
            // Every shot fired from 14 units away over frames 121 to 150 is stopped by the shield,
            // so the turret keeps its health of 60.
            Run(30, "Mouse0@121-150");
            Assert.Equal(60f, turret.DestroyableStatEntity.Health);
            // The turret's gun hums while it is its active weapon.
            AudioSource hum = turret.GetComponent<AudioSource>();
            Assert.True(hum.isPlaying && hum.loop && hum.clip.name == "EnemyWeaponLoop");

            // The player is moved to 2.5 units left of the turret, inside the shield, and fires
            // again over frames 151 to 180.
            player.ObjectTransform.position = turret.Position - new Vector3(2.5f, 0);
            Run(30, "Mouse0@151-180");
            Assert.True(turret.DestroyableStatEntity.Health < 60f);
        }

        [Fact]
        public void TheSpawnerPlacesUpToMaxSpawnedByItsPositionerAndReportsWhenAllHaveDied()
        {
            StartRun();
            EntitySpawner spawner = Place("Enemies/Hive", new Vector2(14, 2)).GetComponentInChildren<EntitySpawner>();
            GameObject reported = null;
            spawner.OnTrigger.AddListener(go => reported = go);
            // One frame is enough for the spawner to place both drones.
            Run(1);

            List<EnemyInterface> drones = Object.FindObjectsOfType<EnemyInterface>().ToList();
            Assert.Equal(2, drones.Count);
            Assert.Equal(2, spawner.SpawnedCount);
            // The spawn points are the spawner's direct children, and every drone stands exactly
            // on one of them.
            Vector3[] points = spawner.GetComponentsInChildren<Transform>().Where(t => t.parent == spawner.transform).Select(t => t.position).ToArray();
            Assert.All(drones, d => Assert.Contains(d.Position, points));

            drones[0].DestroyableStatEntity.Kill();
            Run(1);
            // One death out of two raises nothing yet.
            Assert.Null(reported);
            drones[1].DestroyableStatEntity.Kill();
            Run(1);
            Assert.NotNull(reported);
            // The second death raises OnTrigger and sets the spawned count back to 0.
            Assert.Equal(0, spawner.SpawnedCount);
        }
    }
}
