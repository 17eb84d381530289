/*
 * Fires real bullets, beams and lightning into entities in the combat world and follows the damage
 * path. It checks the attempt event on the receiver or stat entity, the order in which buffs act
 * on a hit, the resulting shield and health, and the death and kill events. Listeners record each
 * event with the values read at that moment. The assertions compare those lists with the expected
 * amounts, carriers and frames.
 */
using System.Collections.Generic;
using System.Linq;
using StatSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Damage: bullets through Physics2D into EntityDamageReceiver and DestroyableStatEntity, death, beams and lightning.</summary>
    public class DamageTests : CombatWorld
    {
        [Fact]
        public void ThePlayersBulletsHitADroneShieldFirstAndKillItWithItsDeathEvents()
        {
            PlayerInterface player = StartRun();
            EnemyInterface drone = Place("Enemies/Drone", player.Position + new Vector3(5, 0)).GetComponent<EnemyInterface>();
            var hits = new List<(IDamageCarrier carrier, float amount, float shield, float health)>();
            // Shield and health are read inside the listener, so each entry holds the drone's
            // values at the moment the attempt was announced.
            drone.DamageReciever.OnChangeHealthAttempt.AddListener((r, c, a) => hits.Add((c, a, drone.DestroyableStatEntity.Shield, drone.DestroyableStatEntity.Health)));
            int died = 0, killed = 0;
            IDamageCarrier killer = null;
            drone.OnEntityDied.AddListener(e => died++);
            EntityDamageReceiver.OnAnyEntityKilled.AddListener((c, r) => { killed++; killer = c; });

            // The cursor at the middle of the right screen edge aims the ship towards the drone,
            // which sits 5 units to its right.
            StandIn.SetMousePosition(new Vector3(Screen.width, Screen.height / 2f, 0));
            // Mouse0 is held for frames 121 to 180, the whole of this call, because StartRun ran
            // the first 120.
            Run(60, "Mouse0@121-180");

            // Four shots of 10 take the drone from 40 to 0, and the recorded health already
            // includes each hit (30, 20, 10, 0), so the event is raised after the change is
            // applied.
            Assert.Equal(4, hits.Count);
            Assert.All(hits, h => Assert.Same(player, h.carrier.Owner));
            Assert.All(hits, h => Assert.IsType<ProjectileBehaviour>(h.carrier));
            Assert.Equal(new[] { 0f, 0f, 0f, 0f }, hits.Select(h => h.shield));
            Assert.Equal(new[] { 30f, 20f, 10f, 0f }, hits.Select(h => h.health));
            Assert.All(hits, h => Assert.Equal(-10f, h.amount));
            Assert.Equal(1, died);
            Assert.Equal(1, killed);
            // The carrier passed to the global kill event is the same one the drone keeps as its
            // killer.
            Assert.Same(killer, drone.MyKillDamageCarrier);
            // The dead drone ends up inactive.
            Assert.False(drone.gameObject.activeSelf);
        }

        [Fact]
        public void NegationComesBeforeTheMultiplierWhichComesBeforeInvulnerability()
        {
            PlayerInterface player = StartRun();
            EnemyInterface drone = Place("Enemies/Drone", player.Position + new Vector3(5, 0)).GetComponent<EnemyInterface>();
            DestroyableStatEntity entity = drone.DestroyableStatEntity;
            var attempts = new List<float>();
            entity.OnChangeHealthAttempt.AddListener((e, change, overShield) => attempts.Add(change));
            Run(1);

            // A certain negation ends the hit before anything else sees it.
            entity.AddBuff(BuffDataManager.Instance.GetByID("B_Evasion").Data);
            entity.AddBuff(BuffDataManager.Instance.GetByID("B_Exposed").Data);
            // With both buffs on, the call returns 0 and no attempt is recorded, so evasion stops
            // the hit before the exposure's multiplier or the attempt event come into play.
            Assert.Equal(0f, entity.ChangeHealth(-5));
            Assert.Empty(attempts);

            // Without it, the multiplier doubles the hit; the shield takes it first.
            entity.RemoveBuff(BuffDataManager.Instance.GetByID("B_Evasion").Data);
            // The multiplier doubles -8 to -16, which is both the returned change and the single
            // announced attempt, and health falls from 40 to 24.
            Assert.Equal(-16f, entity.ChangeHealth(-8));
            Assert.Equal(new[] { -16f }, attempts);
            Assert.Equal((0f, 24f), (entity.Shield, entity.Health));

            // Invulnerable, the doubled attempt is still announced but nothing is taken.
            entity.AddBuff(BuffDataManager.Instance.GetByID("B_Invulnerability").Data);
            Assert.True(entity.IsInvulnerable);
            // The call returns 0 while the attempt list gains another -16, so the multiplier acts
            // before invulnerability blocks the hit.
            Assert.Equal(0f, entity.ChangeHealth(-8));
            Assert.Equal(new[] { -16f, -16f }, attempts);
            Assert.Equal(24f, entity.Health);

            // Both buffs come off with time: the cooldown ticks down and the multiplier expires.
            Run(65);
            // After 65 frames, invulnerability is gone and -8 comes back undoubled, so the
            // multiplier has expired as well.
            Assert.False(entity.IsInvulnerable);
            Assert.Equal(-8f, entity.ChangeHealth(-8));
        }

        [Fact]
        public void BeamsAndLightningDealTheirDamageEachTick()
        {
            PlayerInterface player = StartRun();
            Place("Enemies/BeamTurret", player.Position + new Vector3(5, 0));
            Place("Enemies/LightningTurret", player.Position + new Vector3(-5, 0));
            var hits = new List<(int frame, IDamageCarrier carrier, float amount)>();
            // Only non-zero attempts are kept, each with its frame, so the gaps between ticks can
            // be measured.
            player.DamageReciever.OnChangeHealthAttempt.AddListener((r, c, a) => { if (a != 0) hits.Add((Time.frameCount, c, a)); });
            Run(100);

            var beam = hits.Where(h => h.carrier is Beam).ToList();
            var lightning = hits.Where(h => h.carrier is LightningLineRendererController).ToList();
            // Over 100 frames, at least five beam ticks and two lightning ticks must land.
            Assert.True(beam.Count >= 5 && lightning.Count >= 2);
            Assert.All(beam, h => Assert.Equal(-2f, h.amount));
            Assert.All(lightning, h => Assert.Equal(-3f, h.amount));
            // A beam tick is counted down in fixed steps, so its 0.25 s take 15 or 16 of them.
            Assert.All(beam.Skip(1).Zip(beam, (b, a) => b.frame - a.frame), gap => Assert.InRange(gap, 15, 16));
            // Lightning ticks are exactly 30 frames apart.
            Assert.All(lightning.Skip(1).Zip(lightning, (b, a) => b.frame - a.frame), gap => Assert.Equal(30, gap));

            // The ship's hit effect plays for the shield hits; its sprite blinks only when the health falls.
            Assert.True(player.GetComponentInChildren<PlayerHealthDisplayManager>().HealthReducedEffect.isPlaying);
            SpriteRenderer sprite = player.GetComponentInChildren<HurtSpriteBlink>().SpriteToBlink;
            Assert.Equal(1f, sprite.color.a);
            // A 100-point hit reaches health and starts the blink; within 3 frames the alpha drops
            // below 0.5, and 60 frames later it is back to 1.
            player.PlayerEntity.ChangeHealth(-100);
            Run(3);
            Assert.True(sprite.color.a < 0.5f);
            Run(60);
            Assert.Equal(1f, sprite.color.a);
        }
    }
}
