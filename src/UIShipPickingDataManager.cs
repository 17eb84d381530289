/*
 * Holds ship-picking display settings in an asset loaded lazily from Resources at ResourcePath.
 * These cover stat colours, a maximum attribute value and value-to-colour bands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShipPickingValueColorPair
{
    public int Value;

    public Color Color;
}

[CreateAssetMenu(menuName = "Manager/UI/UIShipPickingDataManager", fileName = "UIShipPickingDataManager")]
public class UIShipPickingDataManager : ScriptableObject {

	public static String ResourcePath = "UIShipPickingDataManager";

	private static UIShipPickingDataManager _instance = null;	    

    public static UIShipPickingDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                LoadInstance();
            }

            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }

            return _instance;
        }
    }

    private static void LoadInstance()
    {
        _instance = (UIShipPickingDataManager)Resources.Load(ResourcePath);
    }

    public Color StatPositiveEffectColor = Color.white;
    public Color StatNegativeEffectColor = Color.red;

	public int MaxAttributeValue = 8;

	[Header("Value contains last maximum inclusive attribute value")]
	public List<ShipPickingValueColorPair> ValueColorPairList = new List<ShipPickingValueColorPair>();

	/// <summary>
	/// Returns the colour of the first band whose Value is at least the given value, so bands must
	/// be in ascending order. Values above the last band get the last colour. Example: bands 3, 6
	/// and 8 give 5 the second colour and 10 the last. The list must not be empty.
	/// </summary>
	public Color GetColorForValue(int value)
	{
		for (int i = 0; i < this.ValueColorPairList.Count; i++)
		{
			ShipPickingValueColorPair colorPair = this.ValueColorPairList[i];
			if (value <= colorPair.Value)
			{
				return colorPair.Color;
			}
		}

		return this.ValueColorPairList[ValueColorPairList.Count - 1].Color;
	}
}
