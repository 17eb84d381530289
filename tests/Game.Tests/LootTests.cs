/*
 * Each test starts a fresh run, puts drones or pickups near the player's ship, advances a fixed
 * number of frames, then checks the drops that exist and the state of the player's managers. Drops
 * are found as PlayerPickupPuller objects, and a drop counts as a credit when it has a
 * PickupCreditsEffect among its children. Credit, key, weapon component and passive ability
 * pickups are taken by flying near them, while an item needs the interact key.
 */
using System.Collections.Generic;
using System.Linq;
using StatSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Loot drops through the loot tables, and the player's pickup controller taking each pickup kind.</summary>
    public class LootTests : CombatWorld
    {
        [Fact]
        public void ADronesDeathDropsItsCreditsAndTableLootWhichThePlayerPullsAndTakes()
        {
            PlayerInterface player = StartRun();
            EnemyInterface drone = Place("Enemies/Drone", player.Position + new Vector3(3, 0)).GetComponent<EnemyInterface>();
            Run(1);
            drone.DestroyableStatEntity.Kill();
            Run(1);

            // The drone's drops are all taken from the frame after the kill: three credit drops
            // plus exactly one drop carrying a buff, which is the table roll.
            PlayerPickupPuller[] drops = Object.FindObjectsOfType<PlayerPickupPuller>();
            Assert.Equal(3, drops.Count(d => d.GetComponentInChildren<Belvaren.Systems.PickupCreditsEffect>() != null));
            Assert.Equal("BP_Rapid", drops.Select(d => d.BuffSetup).Single(b => b != null).BuffToApply.ID);
            Assert.Contains("BP_Rapid", RuntimeLootManager.Instance.RolledIDSInGalaxy);

            // Ninety frames let the drops be pulled in and taken: three credit drops give a total
            // of 3, and the BP_Rapid buff brings the fire rate modifier to 1.5.
            Run(90);
            Assert.Equal(3, PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits);
            Assert.Equal(1.5f, player.PlayerEntity.GetStatOfType(StatType.FireRateModifier).FinalValue);
        }

        [Fact]
        public void LootDroppedOnAKillByDamageThatNoEntityOwnsKeepsItsCredits()
        {
            PlayerInterface player = StartRun();
            EnemyInterface drone = Place("Enemies/Drone", player.Position + new Vector3(3, 0)).GetComponent<EnemyInterface>();
            // The drone's loot also dropped once the kill is recorded, as an OnKilledTrigger holding it drops it.
            var onKilled = drone.DamageReciever.gameObject.AddComponent<Belvaren.Systems.TriggerEffect.OnKilledTrigger>();
            onKilled.Effects = new List<Belvaren.Systems.TriggerEffect.AbstractEffect> { drone.GetComponentInChildren<Belvaren.Systems.TriggerEffect.EntityLootDropEffect>() };
            Run(1);
            var hazard = new GameObject("Hazard").AddComponent<Belvaren.Systems.TriggerEffect.EntityDamageEffect>();
            hazard.HealthChange = -1000;
            // The damage's owner is a bare TargetInterface on an empty object, not an entity.
            hazard.CustomSetOwner(new GameObject("Rock").AddComponent<TargetInterface>());
            hazard.Trigger(drone.gameObject);
            Run(1);

            Assert.Same(hazard, drone.MyKillDamageCarrier);
            // Six credit drops is twice the drone's three, so the credits survive the ownerless
            // kill.
            Assert.Equal(6, Object.FindObjectsOfType<PlayerPickupPuller>().Count(d => d.GetComponentInChildren<Belvaren.Systems.PickupCreditsEffect>() != null));
        }

        [Fact]
        public void ATakenCreditOrKeyLeavesItsPickedUpEffectWhichDespawnsWhenItsParticlesDie()
        {
            PlayerInterface player = StartRun();
            Place("Pickups/Credit", player.Position + Vector3.right);
            Place("Pickups/Key", player.Position + Vector3.left);
            Run(10);
            // Only active effects count: one for the credit and one for the key, each with live
            // particles after ten frames.
            ParticleSystemDespawnOnParticleDead[] effects = Object.FindObjectsOfType<ParticleSystemDespawnOnParticleDead>().Where(e => e.gameObject.activeInHierarchy).ToArray();
            Assert.Equal(2, effects.Length);
            Assert.All(effects, e => Assert.True(e.Systems[0].particleCount > 0));

            // Sixty more frames are enough for the particles to die and both effects to be
            // switched off.
            Run(60);
            Assert.All(effects, e => Assert.False(e.gameObject.activeInHierarchy));
        }

        [Fact]
        public void CoinsDroppedOutOfThePlayersReachSettleNearTheDrop()
        {
            PlayerInterface player = StartRun();
            // Twenty units to the right is outside the ship's reach, so the coins are never pulled
            // in.
            Vector3 drop = player.Position + new Vector3(20, 0);
            PlayerReferenceManager.Instance.SharedPlayerCreditsManager.SpawnCoinDrops(drop, 5, false);
            Run(300);

            PlayerPickupPuller[] coins = Object.FindObjectsOfType<PlayerPickupPuller>();
            Assert.Equal(5, coins.Length);
            // All five coins must end within 4 units of the drop point.
            Assert.All(coins, c => Assert.True(Vector2.Distance(c.transform.position, drop) < 4));
        }

        [Fact]
        public void EachPickupKindIsPulledInAndItsEffectLandsAndAnItemIsTakenByInteracting()
        {
            PlayerInterface player = StartRun();
            Vector3 near = player.Position + new Vector3(3, 0);
            Place("Pickups/Key", near);
            // The item sits one unit above the ship, and the other pickups sit around the point
            // three units to its right.
            GameObject item = ItemDataManager.Instance.SpawnAnyItemTypePickup("IT_ReinforcedHull", player.Position + Vector3.up);
            WeaponComponentManager.Instance.SpawnPickup("WC_Rapid", near + Vector3.down);
            PassiveAbilityDataManager.Instance.SpawnPickup("PA_Afterburner", near + Vector3.left);
            // Maximum health is read before anything is taken, because the hull only adds to it
            // once it is equipped.
            float health = player.PlayerEntity.HealthMax;
            Run(90);

            Assert.Equal(1, PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount);
            Assert.Equal("WC_Rapid", player.PlayerWeaponComponentManager.WeaponComponentSlots[0].WeaponComponentReference.ID);
            Assert.True(player.PassiveAbilityController.HasAbility("PA_Afterburner"));
            Assert.Empty(Object.FindObjectsOfType<PlayerPickupPuller>());
            Assert.True(item.activeInHierarchy);
            Assert.Equal(health, player.PlayerEntity.HealthMax);
            // The item in the ship's reach shows its name and the pickup hint above it.
            UIInteractInfoDisplay info = item.GetComponentInChildren<UIInteractInfoDisplay>();
            Assert.True(info.gameObject.activeInHierarchy);
            Assert.Equal("Reinforced Hull" + UIInteractInfoDisplay.DefaultPickupHint, info.ContentText.text);

            // Interact takes the item; a second hull taken drops the first at the ship, where it stays.
            Run(10, "E@" + (Time.frameCount + 1));
            Assert.Equal("IT_ReinforcedHull", player.ItemManager.ItemSlotDictionary[EquippableItemSlotType.Hull].Item.ID);
            Assert.Equal(health + 30, player.PlayerEntity.HealthMax);
            Assert.False(info.gameObject.activeSelf);
            ItemDataManager.Instance.SpawnAnyItemTypePickup("IT_LightHull", player.Position + Vector3.up);
            Run(30, "E@" + (Time.frameCount + 1));
            Assert.Equal("IT_LightHull", player.ItemManager.ItemSlotDictionary[EquippableItemSlotType.Hull].Item.ID);
            // The replaced reinforced hull is found again as a dropped pickup whose
            // EquipItemEffect still names it.
            Assert.Equal("IT_ReinforcedHull", Object.FindObjectOfType<Belvaren.Systems.TriggerEffect.EquipItemEffect>().ItemToEquip.ID);
        }
    }
}
