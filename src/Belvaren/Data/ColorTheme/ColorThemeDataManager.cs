/*
 * Central registry of ColorThemeData assets, kept as a ScriptableObject and loaded from Resources
 * through the static Instance. Controls read colors from it either by color ID across all themes
 * or by theme and color ID, and the first matching theme in ColorThemeDataList answers. Edits
 * enter through ChangeColorInData, which calls each matching theme's ChangeColor, which calls back
 * into UpdateColorInSceneObjects. In edit mode that method scans the scene for controls. In play
 * mode it hands off to RuntimeColorThemeDataManager, which reaches only registered controls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Data.ColorTheme
{
    [CreateAssetMenu(menuName = "Manager/ColorThemeDataManager", fileName = "ColorThemeDataManager")]
	public class ColorThemeDataManager : ScriptableObject, IDataManager<ColorThemeData>
	{
		private static ColorThemeDataManager _instance;

		public static string ResourcePath = "ColorThemeDataManager";

		/// <summary>
		/// Default color if nothing is found
		/// </summary>
		public Color DefaultColor = Color.white;

		public List<ColorThemeData> ColorThemeDataList = new List<ColorThemeData>();

		public static ColorThemeDataManager Instance
		{
			get
			{
				// Loading is retried on each access while the cache is null, with a warning if the
				// asset is still missing.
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
			_instance = (ColorThemeDataManager)Resources.Load(ResourcePath);
		}

		public List<string> GetIDs()
		{
			List<string> ids = new List<string>();
			for (int i = 0; i < ColorThemeDataList.Count; i++)
			{
				ids.Add(ColorThemeDataList[i].ThemeID);
			}
			return ids;
		}

		public ColorThemeData GetByID(string id)
		{
			for (int i = 0; i < ColorThemeDataList.Count; i++)
			{
				if(ColorThemeDataList[i].ThemeID.Equals(id))
				{
					return ColorThemeDataList[i];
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
			for (int i = 0; i < ColorThemeDataList.Count; i++)
			{
				if (ColorThemeDataList[i].ThemeID.Equals(theme))
				{
					return ColorThemeDataList[i].GetColorIDs();
				}
			}
			return new List<string>();
		}

		public List<string> GetAllColorIDs()
		{
			List<string> allIDs = new List<string>();
			for (int i = 0; i < ColorThemeDataList.Count; i++)
			{
				allIDs.AddRange(ColorThemeDataList[i].GetColorIDs());
			}
			return allIDs;
		}

		public void CheckForDuplicatesAll()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			Debug.Log("Started checking duplicate IDs...");

			int duplicateCount = 0;
			for (int i = 0; i < ColorThemeDataList.Count; i++)
			{
				string themeIDParent = ColorThemeDataList[i].ThemeID;
				List<string> ids = ColorThemeDataList[i].GetColorIDs();
				for (int j = 0; j < ids.Count; j++)
				{
					string key = ids[j];

					// The first occurrence keeps its theme and every later one is counted,
					// including repeats inside the same theme. An ID in three themes reports two
					// duplicates.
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
			for (int i = 0; i < ColorThemeDataList.Count; i++)
			{
				// The first theme holding the ID wins. For example, with Dark before Light and
				// both defining "BG", Dark's color is returned.
				if (ColorThemeDataList[i].HasID(colorID))
				{
					return ColorThemeDataList[i].GetColorByID(colorID);
				}
			}

			Debug.LogWarning("Color with the id \"" + colorID + "\" not found, returning default manager color " + Color.white.ToString());
			return DefaultColor;
		}

		public Color GetColorByThemeAndColorID(string themeID, string colorID)
		{
			for (int i = 0; i < ColorThemeDataList.Count; i++)
			{
				if (ColorThemeDataList[i].ThemeID.Equals(themeID))
				{
					// If the theme exists but lacks the color ID, that theme's own DefaultColor
					// comes back rather than this manager's.
					return ColorThemeDataList[i].GetColorByID(colorID);
				}
			}

			Debug.LogWarning("Theme with the id \"" + themeID + "\" not found, returning default manager color " + Color.white.ToString());
			return DefaultColor;
		}

		public void ChangeColorInData(string themeID, string colorID, Color newColor)
		{
			for (int i = 0; i < ColorThemeDataList.Count; i++)
			{
				// There is no early exit, so every theme with this ThemeID gets the change.
				if (ColorThemeDataList[i].ThemeID.Equals(themeID))
				{
					ColorThemeDataList[i].ChangeColor(colorID, newColor);
				}
			}
		}

		public void UpdateColorInSceneObjects(string themeID, string colorID, Color newColor)
		{
			if(!Application.isPlaying)
			{
				// Edit mode has no registrations, so matching controls are found by scanning the
				// scene. A color is applied only where ColorID matches and the control either uses
				// all colors or names this theme.
				ColorThemeControlBase[] instances = FindObjectsOfType<ColorThemeControlBase>();

				for (int i = 0; i < instances.Length; i++)
				{
					ColorThemeControlBase current = instances[i];

					if(current.UseAllColors || current.ThemeID.Equals(themeID))
					{
						if(current.ColorID.Equals(colorID))
						{
							current.ApplyExplicitColor(newColor);
						}
					}
				}
			}
			else
			{
				RuntimeColorThemeDataManager.Instance.UpdateColor(themeID, colorID, newColor);
			}
		}
	}
}
