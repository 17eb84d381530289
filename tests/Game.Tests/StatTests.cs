/*
 * These tests check how stats respond on a started run's player entity. Buffs are applied by ID.
 * Items are equipped through the player's ItemManager, one of them built in code with a
 * stat-changed trigger. A weapon part breaks under fire. The entity has 50 shield over 120 health,
 * and damage takes the shield first. Health values are traced from that.
 */
using System.Collections.Generic;
using StatSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Stats: buffs of each application type, items through StatEntityItemManager, weapon parts' durability.</summary>
    public class StatTests : CombatWorld
    {
        [Fact]
        public void BuffsOfEachApplicationTypeChangeTheFinalValuesAndComeOffWhenTheyEnd()
        {
            PlayerInterface player = StartRun();
            PlayerEntity entity = player.PlayerEntity;
            NonConsumableStat damage = entity.GetStatOfType(StatType.WeaponDamageModifier);
            // 110 damage is 50 off the shield and 60 off the health, leaving 0 and 60.
            entity.ChangeHealth(-110);
            Assert.Equal((0f, 60f), (entity.Shield, entity.Health));

            // Repair heals 20 at once (60 to 80). Overdrive holds the damage modifier at 1.5.
            // Regeneration ticks up to 110.
            entity.AddBuff(BuffDataManager.Instance.GetByID("B_Repair").Data);
            entity.AddBuff(BuffDataManager.Instance.GetByID("B_Regeneration").Data);
            entity.AddBuff(BuffDataManager.Instance.GetByID("B_Overdrive").Data);
            Assert.Equal(80f, entity.Health);
            Assert.Equal(1.5f, damage.FinalValue);
            // After 30 frames regeneration has added about 15. Once 62 frames have passed, health
            // is at 110, the modifier is back to 1, and both timed buffs have left TickingBuffs.
            Run(30);
            Assert.InRange(entity.Health, 93f, 97f);
            Assert.Equal(1.5f, damage.FinalValue);
            Run(32);
            Assert.Equal(110f, entity.Health, 3);
            Assert.Equal(1f, damage.FinalValue);
            Assert.DoesNotContain(entity.TickingBuffs, t => t.Buff.ID == "B_Regeneration" || t.Buff.ID == "B_Overdrive");
        }

        [Fact]
        public void ItemsAddTheirBonusesWhileEquippedAndTheFirstEquipOnlyOnceAddsItsSingleBonus()
        {
            PlayerInterface player = StartRun();
            PlayerEntity entity = player.PlayerEntity;
            // 90 damage is 50 off the shield and 40 off the health: 120 − 40 = 80.
            entity.ChangeHealth(-90);
            Assert.Equal(80f, entity.Health);
            EquippableItem hull = ItemDataManager.Instance.GetEquippableItemFromItemData(ItemDataManager.Instance.GetItemDataByID("IT_ReinforcedHull"));
            // The added maximum raises the current health too, and the first equip adds its single bonus.
            player.ItemManager.EquipItem(hull);
            // 80 + 30 (the raised maximum) + 30 (the single bonus) = 140. The hull then turns a 10
            // hit into 8.
            Assert.Equal((150f, 140f), (entity.HealthMax, entity.Health));
            Assert.Equal(-8f, entity.ChangeHealth(-10));

            // Another hull takes the slot: the first one's bonuses come off and it is dropped as a pickup.
            player.ItemManager.EquipItem(ItemDataManager.Instance.GetEquippableItemFromItemData(ItemDataManager.Instance.GetItemDataByID("IT_LightHull")));
            // The light hull gives a maximum of 130 and no damage reduction. The hull it replaced
            // is the item in the dropped pickup's equip effect.
            Assert.Equal(130f, entity.HealthMax);
            Assert.Equal(-10f, entity.ChangeHealth(-10));
            Assert.Same(hull, Object.FindObjectOfType<Belvaren.Systems.TriggerEffect.EquipItemEffect>().ItemToEquip);

            entity.ChangeHealth(-40);
            player.ItemManager.EquipItem(hull);
            // Re-equipping the first hull raises the maximum to 150 again and adds its 30. There
            // is no second single bonus, so 110 is expected.
            Assert.Equal((150f, 110f), (entity.HealthMax, entity.Health));
        }

        [Fact]
        public void AnItemsStatChangedTriggerFiresOnALossAboveItsShareOfTheStat()
        {
            PlayerInterface player = StartRun();
            PlayerEntity entity = player.PlayerEntity;
            // The item is built from scratch: a trigger on Health falling by more than 0.2 of the
            // stat, wired to a Repair buff through a triggered cooldown buff.
            StatChangedTriggerEventType trigger = ScriptableObject.CreateInstance<StatChangedTriggerEventType>();
            trigger.value = StatType.Health;
            trigger.IsChangeFromMoreToLess = true;
            trigger.Amount = 0.2f;
            TriggeredCooldownBuff repair = ScriptableObject.CreateInstance<TriggeredCooldownBuff>();
            repair.BuffActivationEventAssetReference = trigger;
            repair.Buffs = new List<Buff> { BuffDataManager.Instance.GetByID("B_Repair").Data };
            repair.Objects = new List<GameObject>();
            ItemData data = ScriptableObject.CreateInstance<ItemData>();
            data.TriggeredCooldownBuffsList.Add(repair);
            player.ItemManager.EquipItem(ItemDataManager.Instance.GetEquippableItemFromItemData(data));

            // The shield takes 50, the health 11 of 120: under a tenth, no repair. Then 36, 30%: repaired by 20.
            entity.ChangeHealth(-61);
            Assert.Equal(109f, entity.Health);
            // 109 − 36 + 20 = 93.
            entity.ChangeHealth(-36);
            Assert.Equal(93f, entity.Health);
        }

        [Fact]
        public void AWeaponPartsDurabilityFallsWithEachShotAndThePartBreaks()
        {
            PlayerInterface player = StartRun();
            PlayerWeaponComponentManager parts = player.PlayerWeaponComponentManager;
            parts.Equip(false, "WC_Salvaged");
            Assert.Equal("WC_Salvaged", parts.WeaponComponentSlots[0].WeaponComponentReference.ID);
            WeaponComponent broken = null;
            parts.OnWeaponComponentBreak.AddListener(c => broken = c);

            // The part drops to 2 durability within these frames. Mouse0 stays held to frame 150,
            // so the second Run keeps firing until the part breaks, its slot is emptied, and
            // OnWeaponComponentBreak passes the broken part.
            Run(10, "Mouse0@121-150");
            Assert.Equal(2, parts.WeaponComponentSlots[0].WeaponComponentInstance.DurabilityRemaining);
            Run(20, "Mouse0@121-150");
            Assert.Equal("WC_Salvaged", broken.ID);
            Assert.False(parts.WeaponComponentSlots[0].HasReference);
        }
    }
}
