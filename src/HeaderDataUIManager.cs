/*
 * Applies HeaderData to the header text and icon, ignoring any other data type.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeaderDataUIManager : AbstractDataManager
{
    public UnityEngine.UI.Text HeaderText;
    public UnityEngine.UI.Image IconImage;

    public GameObject IconParentGameObject; 

    public override void Setup(AbstractData data)
    {
        if (data is HeaderData)
        {
            var headerData = (HeaderData)data;

            HeaderText.text = headerData.HeaderText;
            // With UseIcon off, the icon parent is hidden and the previous sprite is kept.
            IconParentGameObject.SetActive(headerData.UseIcon);
            if (headerData.UseIcon)
            {
                IconImage.sprite = headerData.Icon;
            }
        }
    }
}
