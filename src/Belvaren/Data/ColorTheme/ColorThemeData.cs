/*
 * Stores one theme as a ScriptableObject: a ThemeID and a list of color ID to color pairs. Lookups
 * go through a dictionary cache that is built lazily from the list before each query. ChangeColor
 * edits the pair in place, then asks ColorThemeDataManager to push the new color to scene objects
 * under this theme's ThemeID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Data.ColorTheme
{
	[System.Serializable]
	public class ColorIDPair
	{
		public string ID;
		public Color Color;

		public ColorIDPair()
		{
			ID = string.Empty;
			Color = Color.white;
		}
	}

	/// <summary>
	/// This will hold relation between colors
	/// In Theme: Dark
	/// ID: BG-ColorMain - Color: Black
	/// ID: BG-ColorTrim - Color: Grey
	/// ID: BG-ColorAccentRed - Color: Red
	/// ID: BG-ColorAccentBlue - Color: Blue
	/// </summary>
	[CreateAssetMenu(menuName = "Data/Themes/ColorThemeData", fileName = "ColorThemeData")]
	public class ColorThemeData : ScriptableObject
	{
		public string ThemeID = "DefaultThemeID";

		/// <summary>
		/// Default color if nothing is found
		/// </summary>
		public Color DefaultColor = Color.white;

		public List<ColorIDPair> ColorIDPairList = new List<ColorIDPair>();

		private Dictionary<string,ColorIDPair> _colorIDPairDictionary;

		private void CheckRebuildDictionary()
		{
			// The cache is rebuilt only when absent or when its key count differs from the list
			// count. Adding or removing pairs triggers a rebuild, while renaming an ID in place
			// keeps the old keys.
			if (_colorIDPairDictionary == null || _colorIDPairDictionary.Keys.Count != ColorIDPairList.Count)
			{
				if (_colorIDPairDictionary == null)
				{
					_colorIDPairDictionary = new Dictionary<string, ColorIDPair>();
				}
				else
				{
					_colorIDPairDictionary.Clear();
				}

				// Dictionary.Add throws on a repeated ID.
				for (int i = 0; i < ColorIDPairList.Count; i++)
				{
					//We assume that all the id's are unique
					_colorIDPairDictionary.Add(ColorIDPairList[i].ID, ColorIDPairList[i]);
				}
			}
		}

		public bool HasID(string id)
		{
			CheckRebuildDictionary();
			return _colorIDPairDictionary.ContainsKey(id);
		}

		public Color GetColorByID(string id)
		{
			CheckRebuildDictionary();

			// A missing ID falls back to this theme's DefaultColor, not the manager's.
			if(_colorIDPairDictionary.ContainsKey(id))
			{
				return _colorIDPairDictionary[id].Color;
			}

			Debug.LogWarning("Color with the id \"" + id + "\" not found, returning default " + Color.white.ToString());
			return DefaultColor;
		}

		public List<string> GetColorIDs()
		{
			List<string> listString = new List<string>();
			for (int i = 0; i < ColorIDPairList.Count; i++)
			{
				listString.Add(ColorIDPairList[i].ID);
			}
			return listString;
		}

		public void ChangeColor(string id, Color newValue)
		{
			if(HasID(id))
			{
				// The dictionary holds the same ColorIDPair objects as the list, so this also
				// changes the serialized list entry.
				_colorIDPairDictionary[id].Color = newValue;
				UpdateColor(id, newValue);
			}
		}

		public void UpdateColor(string colorID, Color newValue)
		{
			ColorThemeDataManager.Instance.UpdateColorInSceneObjects(ThemeID, colorID, newValue);
		}
	}
}
