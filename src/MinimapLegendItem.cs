/*
 * Fills one legend row with the icon sprite, icon color and text of a LegendItemDefinition.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinimapLegendItem : MonoBehaviour
{
    public Image IconImage;
    public Text DescriptionText;

    public void Setup(MinimapScreenDisplayData.LegendItemDefinition definition)
    {
        IconImage.sprite = definition.IconSprite;
        IconImage.color = definition.IconColor;

        DescriptionText.text = definition.Text;
    }
}
