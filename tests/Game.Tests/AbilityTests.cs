/*
 * Drives the two ability controllers of a started run with scripted input and reads back stats and
 * event counts. The active ability is applied, refused while cooling down, and applied again once
 * its expiry event has fired. The passive controller is filled until CanAddAbility refuses a
 * further id. Freeing one slot then lets that id in again.
 */
using StatSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Active abilities from input with their cooldown, passive abilities with their activation conditions and maximum.</summary>
    public class AbilityTests : CombatWorld
    {
        [Fact]
        public void TheActiveAbilityRunsItsActionsFromInputAndWaitsForItsCooldown()
        {
            PlayerInterface player = StartRun();
            ActiveAbilityController abilities = player.ActiveAbilityController;
            Assert.Equal("AA_Overcharge", abilities.CurrentActiveAbility.ID);
            ConsumableStat cooldown = (ConsumableStat)player.PlayerEntity.GetStatOfType(StatType.ActiveAbilityCooldownTime);
            NonConsumableStat fireRate = player.PlayerEntity.GetStatOfType(StatType.FireRateModifier);
            // The listeners keep counting across every Run call below, so each tuple assertion
            // checks running totals. For example, (1, 1, 0) after the second press means one
            // apply, one refusal and no expiry yet.
            int applied = 0, failed = 0, expired = 0;
            abilities.OnActiveAbilityApplied.AddListener(a => applied++);
            abilities.OnActiveAbilitFailedToApply.AddListener(a => failed++);
            abilities.OnActiveAbilityCooldownExpired.AddListener(a => expired++);

            Run(2, "Q@121");
            Assert.Equal(1, applied);
            Assert.Equal(2f, fireRate.FinalValue);
            Assert.InRange(cooldown.CurrentValue, 1.4f, 1.5f);

            // The second press lands while the cooldown is still running. It counts as a failure,
            // not an apply, and the progress is read partway through.
            Run(30, "Q@131");
            Assert.Equal((1, 1, 0), (applied, failed, expired));
            Assert.InRange(abilities.ActiveAbilityProgress, 0.3f, 0.4f);

            // Once the cooldown has expired, a new press applies again, which raises applied to 2
            // with no further failure.
            Run(60);
            Assert.Equal(1, expired);
            Run(1, "Q@213");
            Assert.Equal((2, 1), (applied, failed));
        }

        [Fact]
        public void APassiveAbilityAppliesWhenItsConditionIsMetAndNoneIsAddedPastTheMaximum()
        {
            PlayerInterface player = StartRun();
            PassiveAbilityController passives = player.PassiveAbilityController;
            NonConsumableStat damage = player.PlayerEntity.GetStatOfType(StatType.WeaponDamageModifier);
            passives.AddAbility("PA_Afterburner");
            Run(5);
            // Until its condition is met, the passive leaves the damage modifier at its base of 1.
            Assert.Equal(1f, damage.FinalValue);

            // Its condition is a boost.
            Run(2, "Space@126");
            Assert.Equal(1.25f, damage.FinalValue);

            passives.AddAbility("PA_Plating");
            passives.AddAbility("PA_Overdrive");
            // With three passives equipped, a new id gets No_Maximum, while an id already equipped
            // gets No_AlreadyEquipped.
            Assert.Equal(3, passives.CurrentPassiveAbilityCount);
            Assert.Equal(CanAddPassiveAbilityResultType.No_Maximum, passives.CanAddAbility(PassiveAbilityDataManager.Instance.GetPrefabByID("PA_Regeneration")));
            Assert.Equal(CanAddPassiveAbilityResultType.No_AlreadyEquipped, passives.CanAddAbility(PassiveAbilityDataManager.Instance.GetPrefabByID("PA_Overdrive")));
            // A pickup refused at the maximum stays where it is.
            GameObject pickup = PassiveAbilityDataManager.Instance.SpawnPickup("PA_Regeneration", player.Position + new Vector3(3, 0));
            Run(60);
            Assert.True(pickup.activeInHierarchy);
            Assert.False(passives.HasAbility("PA_Regeneration"));
            // Removing one passive frees a slot, so the previously refused id becomes addable.
            passives.RemoveAbility("PA_Plating");
            Assert.Equal(CanAddPassiveAbilityResultType.Yes, passives.CanAddAbility(PassiveAbilityDataManager.Instance.GetPrefabByID("PA_Regeneration")));
        }
    }
}
