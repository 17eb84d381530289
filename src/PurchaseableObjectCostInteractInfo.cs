/*
 * Holds the cost label and interaction display that a shop object registers.
 */
using TMPro;
using UnityEngine;

public class PurchaseableObjectCostInteractInfo : MonoBehaviour
{
    public InteractionDisplayBase InteractionDisplay;
    public TextMeshProUGUI CostText;
}
