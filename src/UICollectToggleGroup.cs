/*
 * Puts this object's Toggle into the nearest ToggleGroup found on this object or its parents.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICollectToggleGroup : MonoBehaviour
{
	void Start()
	{
		ToggleGroup group = GetComponentInParent<ToggleGroup>();
		Toggle toggle = GetComponent<Toggle>();
		toggle.group = group;
	}
}
