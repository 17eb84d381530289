/*
 * Checks the gameplay shop placed four units right of the player. Its two items take their prices
 * from the price data, and an E press fails while the shared credits are one short of the price.
 * Once the credits cover the price, the same press buys the item: it takes the price, empties the
 * item's slot, deactivates the item and applies its effect. The second test lowers the credits
 * below the price and raises them again before buying, and still expects the purchase to go
 * through.
 */
using System.Linq;
using StatSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The gameplay shop: its items set up with their prices, bought with the shared credits by interacting.</summary>
    public class ShopTests : CombatWorld
    {
        [Fact]
        public void AnItemIsRefusedWithoutEnoughCreditsAndBoughtWhenTheSharedCreditsCoverItsPrice()
        {
            PlayerInterface player = StartRun();
            GameplayShopRuntimeManagerInstance shop = Place("Props/Shop", player.Position + new Vector3(4, 0)).GetComponent<GameplayShopRuntimeManagerInstance>();
            Assert.Equal(new[] { "BP_Rapid", "WC_Rapid" }, shop.GameplayShopObjects.Select(o => o.ItemID).OrderBy(id => id));
            // Buff objects are priced from the buff price data and every other object from the
            // weapon price data; each must equal the cost its interaction charges.
            Assert.All(shop.GameplayShopObjects, o => Assert.Equal(o is GameplayShopBuffObject
                ? PriceDataManager.GetBuffPriceDescriptorFor(o.ItemID).ShopPrice : PriceDataManager.GetWeaponPriceDescriptorFor(o.ItemID).ShopPrice, o.PurchaseableInteraction.Cost));
            // The nearer item, two units from the player, is in reach.
            GameplayShopObject item = shop.GameplayShopObjects[0];
            // failures counts the item's OnPurchaseFailure events, and bought records whatever
            // item the shop reports through OnItemPurchased.
            int price = item.PurchaseableInteraction.Cost, failures = 0;
            GameplayShopObject bought = null;
            shop.OnItemPurchased.AddListener(o => bought = o);
            item.PurchaseableInteraction.Events.OnPurchaseFailure.AddListener(go => failures++);
            Belvaren.Systems.SharedPlayerCreditsManager credits = PlayerReferenceManager.Instance.SharedPlayerCreditsManager;
            // One credit short, so the E press at frame 125 must fail exactly once, report no
            // purchase and leave the credits unchanged.
            credits.CurrentCredits = price - 1;

            Run(10, "E@125");
            Assert.Equal(1, failures);
            Assert.Null(bought);
            Assert.Equal(price - 1, credits.CurrentCredits);

            // With price + 5 credits a successful purchase leaves exactly 5; for example, a price
            // of 40 starts at 45 and ends at 5.
            credits.CurrentCredits = price + 5;
            Run(10, "E@135");
            Assert.Same(item, bought);
            // The shop sets the bought item's slot to null instead of removing it, so index 0
            // stays in the list.
            Assert.Null(shop.GameplayShopObjects[0]);
            Assert.Equal(5, credits.CurrentCredits);
            Assert.False(item.gameObject.activeSelf);
            // The effect checked depends on the kind of the first item: a buff raises the
            // fire-rate modifier to 1.5, while the weapon component fills the first slot.
            if (item is GameplayShopBuffObject) Assert.Equal(1.5f, player.PlayerEntity.GetStatOfType(StatType.FireRateModifier).FinalValue);
            else Assert.Equal("WC_Rapid", player.PlayerWeaponComponentManager.WeaponComponentSlots[0].WeaponComponentReference.ID);
        }

        [Fact]
        public void AnItemInReachIsBoughtWhenTheSharedCreditsFallShortAndThenCoverItsPriceAgain()
        {
            PlayerInterface player = StartRun();
            GameplayShopRuntimeManagerInstance shop = Place("Props/Shop", player.Position + new Vector3(4, 0)).GetComponent<GameplayShopRuntimeManagerInstance>();
            GameplayShopObject item = shop.GameplayShopObjects[0];
            int price = item.PurchaseableInteraction.Cost;
            GameplayShopObject bought = null;
            shop.OnItemPurchased.AddListener(o => bought = o);
            Belvaren.Systems.SharedPlayerCreditsManager credits = PlayerReferenceManager.Instance.SharedPlayerCreditsManager;
            // Credits go from exactly the price to one short and back to price + 5 with no key
            // pressed, and the later E press is still expected to buy the item.
            credits.CurrentCredits = price;
            Run(5);
            credits.CurrentCredits = price - 1;
            Run(5);
            credits.CurrentCredits = price + 5;
            Run(10, "E@135");
            Assert.Same(item, bought);
            Assert.Equal(5, credits.CurrentCredits);
        }
    }
}
