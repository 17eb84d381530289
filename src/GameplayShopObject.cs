/*
 * Base for a purchasable shop slot. The shop calls SetupFromShop each time the slot is given an
 * item: the first call builds the header and cost UI, later calls reuse it, and every call
 * reprices through the subclass's GetCost. Purchase reports the slot back to the shop that set it
 * up.
 */
using UnityEngine;

public abstract class GameplayShopObject : MonoBehaviour
{
    [Header("EditTime - References")]
    public PurchaseableInteractionBehaviour PurchaseableInteraction;
    public InteractionDisplayGroup InteractionGroup;
    public Transform HeaderPrefabParent;
    public Transform CostInteractPrefabParent;

    [Header("RunTime")]

    private bool _didSetup;
    public string ItemID;
    public PurchaseableObjectHeaderInfo HeaderInfo;
    public PurchaseableObjectCostInteractInfo CostInteractInfo;
    protected GameplayShopRuntimeManagerInstance _shop;

    public abstract int GetCost();

    [ContextMenu("Setup Dummy")]
    public void SetupDummy()
    {
        SetupFromShop(null, string.Empty);
    }

    public virtual void SetupFromShop(GameplayShopRuntimeManagerInstance shop, string itemID)
    {
        // ItemID is stored before GetCost runs below, because subclasses price by ItemID.
        ItemID = itemID;
        _shop = shop;
        if (!_didSetup)
        {
            _didSetup = true;
            // Header and cost UI already assigned in the inspector are kept; only missing ones are
            // instantiated under their parent transforms, and each gets the prefab's local scale
            // after parenting.
            if (HeaderInfo == null)
            {
                HeaderInfo = Instantiate<GameObject>(GameplayShopDataManager.Instance.HeaderPrefab, HeaderPrefabParent.position, Quaternion.identity, HeaderPrefabParent)
                    .GetComponent<PurchaseableObjectHeaderInfo>();

                HeaderInfo.transform.localScale = GameplayShopDataManager.Instance.HeaderPrefab.transform.localScale;
            }
            if (CostInteractInfo == null)
            {
                CostInteractInfo = Instantiate<GameObject>(GameplayShopDataManager.Instance.CostInteractPrefab, CostInteractPrefabParent.position, Quaternion.identity, CostInteractPrefabParent)
                    .GetComponent<PurchaseableObjectCostInteractInfo>();

                CostInteractInfo.transform.localScale = GameplayShopDataManager.Instance.CostInteractPrefab.transform.localScale;
            }
            InteractionGroup.AddToBaseList(HeaderInfo.InteractionDisplay);
            InteractionGroup.AddToBaseList(CostInteractInfo.InteractionDisplay);
            InteractionGroup.Refresh();

            // Links the purchase behaviour to the cost label before the cost is set below.
            PurchaseableInteraction.CostText = CostInteractInfo.CostText;
        }
        else
            InteractionGroup.Refresh();

        PurchaseableInteraction.Cost = GetCost();
        PurchaseableInteraction.RefreshForCost();
    }
    public virtual void Purchase()
    {
        _shop.ReportItemPurchased(this);
    }
}
