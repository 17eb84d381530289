/*
 * Asset with header text and an optional icon, where UseIcon decides whether the icon is shown.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/CommonUI/HeaderData", fileName = "HeaderData")]
public class HeaderData : AbstractData
{
    public Sprite Icon = null;
    public string HeaderText = string.Empty;

    public bool UseIcon = true; 
}
