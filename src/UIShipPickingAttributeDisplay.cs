/*
 * Shows a ship attribute as a label and a bar of images.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShipPickingAttributeDisplay : MonoBehaviour {

	public string AttributeName;
	public Text TextAttributeName;

	[Header("Display Images - Set in Edit-Time")]
	public List<Image> ValueImageList = new List<Image>();

	public void SetText()
	{
		this.TextAttributeName.text = this.AttributeName;
	}

	public void SetValue(int value)
	{
		for (int i = 0; i < ValueImageList.Count; i++)
		{
			// Example: value 3 with eight images enables images 0 to 2, and zero or less hides
			// them all.
			bool isEnabled = i < value;
			ValueImageList[i].enabled = isEnabled;
		}
	}
}
