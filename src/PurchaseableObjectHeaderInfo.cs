/*
 * Holds a shop object's name and description labels and its interaction display.
 */
using TMPro;
using UnityEngine;

public class PurchaseableObjectHeaderInfo : MonoBehaviour
{
    public InteractionDisplayBase InteractionDisplay;
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI DescriptionText;
}
