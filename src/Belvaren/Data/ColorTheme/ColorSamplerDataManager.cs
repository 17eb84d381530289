/*
 * Holds a list of ColorSamplerData assets in one ScriptableObject loaded from Resources, and
 * answers color lookups over them. Callers reach it through the static Instance, which loads the
 * asset on first use. Lookups scan ColorSamplerDataList in order, either matching each entry's
 * ThemeID or asking each entry whether it holds a color ID. A color ID found in no entry, or a
 * theme ID that matches none, yields DefaultColor with a warning. CheckForDuplicatesAll only logs
 * what it finds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Data.ColorTheme
{
    [CreateAssetMenu(menuName = "Manager/ColorSamplerDataManager", fileName = "ColorSamplerDataManager")]
	public class ColorSamplerDataManager : ScriptableObject, IDataManager<ColorSamplerData>
	{
		private static ColorSamplerDataManager _instance;

		/// <summary>
		/// Path passed to Resources.Load. It is static and writable, so a new value only takes
		/// effect while no instance is cached.
		/// </summary>
		public static string ResourcePath = "ColorSamplerDataManager";
		
		/// <summary>
		/// Default color if nothing is found
		/// </summary>
		public Color DefaultColor = Color.white;
		
		public List<ColorSamplerData> ColorSamplerDataList = new List<ColorSamplerData>();

		public static ColorSamplerDataManager Instance
		{
			get
			{
				// The load is retried on every access while the cache is null, so a missing asset
				// is looked for and warned about each time.
				if (_instance == null)
				{
					LoadInstance();
				}
				
				if(_instance == null)
				{
					Debug.LogWarning("Instance is null");
				}
				return _instance;
			}
		}

		private static void LoadInstance()
		{
			// Resources.Load returns null when nothing is at the path. The cast throws if an asset
			// of another type is found there.
			_instance = (ColorSamplerDataManager) Resources.Load(ResourcePath);
		}

		public List<string> GetIDs()
		{
			List<string> ids = new List<string>();
			for (int i = 0; i < ColorSamplerDataList.Count; i++)
			{
				ids.Add(ColorSamplerDataList[i].ThemeID);
			}
			return ids;
		}

		public ColorSamplerData GetByID(string id)
		{
			for (int i = 0; i < ColorSamplerDataList.Count; i++)
			{
				// The first entry with an equal ThemeID wins, so later entries with the same
				// ThemeID are never returned.
				if (ColorSamplerDataList[i].ThemeID.Equals(id))
				{
					return ColorSamplerDataList[i];
				}
			}

			return null;
		}

		public Object GetObjectByID(string id)
		{
			return GetByID(id);
		}

		public List<string> GetAllColorIDsFromTheme(string theme)
		{
			for (int i = 0; i < ColorSamplerDataList.Count; i++)
			{
				if (ColorSamplerDataList[i].ThemeID.Equals(theme))
				{
					return ColorSamplerDataList[i].GetColorIDs();
				}
			}
			return new List<string>();
		}

		public List<string> GetAllColorIDs()
		{
			List<string> allIDs = new List<string>();
			for (int i = 0; i < ColorSamplerDataList.Count; i++)
			{
				allIDs.AddRange(ColorSamplerDataList[i].GetColorIDs());
			}
			return allIDs;
		}

		public void CheckForDuplicatesAll()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			Debug.Log("Started checking duplicate IDs...");

			int duplicateCount = 0;
			for (int i = 0; i < ColorSamplerDataList.Count; i++)
			{
				string themeIDParent = ColorSamplerDataList[i].ThemeID;
				List<string> ids = ColorSamplerDataList[i].GetColorIDs();
				for (int j = 0; j < ids.Count; j++)
				{
					string key = ids[j];

					// Only the first occurrence is stored, so an ID present in three entries
					// counts as two duplicates.
					if (dictionary.ContainsKey(key))
					{
						Debug.LogWarning("Duplicate ID [" + key + "] found first in ThemeID [" + dictionary[key] + "] and in ThemeID [" + themeIDParent + "]");
						duplicateCount++;
					}
					else
					{
						dictionary.Add(key, themeIDParent);
					}
				}
			}

			Debug.Log("Finished checking duplicate IDs - " + duplicateCount + " duplicates found.");
		}

		public Color GetColorByID(string colorID)
		{
			for (int i = 0; i < ColorSamplerDataList.Count; i++)
			{
				// Entries are searched in list order, so when two entries hold the same color ID,
				// the earlier one supplies the color.
				if (ColorSamplerDataList[i].HasID(colorID))
				{
					return ColorSamplerDataList[i].GetColorByID(colorID);
				}
			}

			Debug.LogWarning("Color with the id \"" + colorID + "\" not found, returning default manager color " + Color.white.ToString());
			return DefaultColor;
		}

		public Color GetColorByThemeAndColorID(string themeID, string colorID)
		{
			for (int i = 0; i < ColorSamplerDataList.Count; i++)
			{
				if (ColorSamplerDataList[i].ThemeID.Equals(themeID))
				{
					return ColorSamplerDataList[i].GetColorByID(colorID);
				}
			}

			Debug.LogWarning("Theme with the id \"" + themeID + "\" not found, returning default manager color " + Color.white.ToString());
			return DefaultColor;
		}
	}
}
