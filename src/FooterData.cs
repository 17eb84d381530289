/*
 * Asset listing the footer entries that the footer manager shows, in order.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/CommonUI/FooterData", fileName = "FooterData")]
public class FooterData : AbstractData
{
    public FooterUIEntityData[] Data; 
}
