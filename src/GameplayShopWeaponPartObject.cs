/*
 * Shop slot that sells a weapon part. It reads the part's name and description from
 * WeaponComponentManager, initializes the equip effect for the item ID, and takes its price from
 * the weapon price table.
 */
using UnityEngine;

public class GameplayShopWeaponPartObject : GameplayShopObject
{
    [Header("EditTime - References")]
    public EquipWeaponComponentEffect EquipWeaponComponentEffect;

    public override void SetupFromShop(GameplayShopRuntimeManagerInstance shop, string itemID)
    {
        base.SetupFromShop(shop, itemID);

        bool useBase = WeaponComponentManager.Instance.HasDefinitionID(itemID);

        BaseWeaponPart weaponPart = (BaseWeaponPart)WeaponComponentManager.Instance.GetObjectByID(itemID);
        HeaderInfo.NameText.text = weaponPart.DisplayName;
        HeaderInfo.DescriptionText.text = weaponPart.DisplayDescription;

        EquipWeaponComponentEffect.InitializeWeaponPartData(useBase, itemID, true);
    }
    public override int GetCost()
    {
        return PriceDataManager.GetWeaponPriceDescriptorFor(ItemID).ShopPrice;
    }
}
