/*
 * Shop slot that sells a buff. After the base setup has created the header, it looks up the buff
 * by item ID, fills in the name and description, and hands the data to the pickup setup. The price
 * comes from the buff price table.
 */
using Belvaren.Systems.TriggerEffect;
using StatSystem;
using UnityEngine;

public class GameplayShopBuffObject : GameplayShopObject
{
    [Header("EditTime - References")]
    public PickupBuffSetup PickupBuffSetup;

    public override void SetupFromShop(GameplayShopRuntimeManagerInstance shop, string itemID)
    {
        base.SetupFromShop(shop, itemID);

        BuffPickupData data = BuffDataManager.Instance.GetBuffPickupDataByID(itemID);
        HeaderInfo.NameText.text = data.Data.DisplayText;
        HeaderInfo.DescriptionText.text = data.Data.DisplayDescription;

        PickupBuffSetup.BuffToApply = data;
        PickupBuffSetup.Initialize();
    }
    public override int GetCost()
    {
        return PriceDataManager.GetBuffPriceDescriptorFor(ItemID).ShopPrice;
    }
}
