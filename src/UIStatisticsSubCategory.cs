using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds a heading Text and a content RectTransform; it has no behaviour.
/// </summary>
public class UIStatisticsSubCategory : MonoBehaviour
{
	public Text CategoryTitleText;

    public RectTransform ContentParent;
}
