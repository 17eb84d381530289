/*
 * Keeps play-mode registries of color controls so that a color change reaches them without
 * scanning the scene. Controls add themselves on enable and remove themselves on disable.
 * UseAllColors controls are keyed by color ID alone, and the others by theme ID and then color ID.
 * UpdateColor, called from ColorThemeDataManager, applies the new color to both matching sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belvaren.Data.ColorTheme;

namespace Belvaren.Data.ColorTheme
{
	public class RuntimeColorThemeDataManager : MonoBehaviour
	{
		private static RuntimeColorThemeDataManager _instance;

		public static RuntimeColorThemeDataManager RawInstance
		{
			get
			{
				return _instance;
			}
		}

		public static RuntimeColorThemeDataManager Instance
		{
			get
			{
				if(_instance == null)
				{
					// Reuses a manager already in the scene before creating a new GameObject to
					// host one.
					_instance = GameObject.FindObjectOfType<RuntimeColorThemeDataManager>();
					if (_instance == null)
					{
						_instance = new GameObject("RuntimeColorThemeDataManager").AddComponent<RuntimeColorThemeDataManager>();
					}
				}

				return _instance;
			}
		}

		/// <summary>
		/// Controls that take a color from any theme, keyed by ColorID.
		/// </summary>
		public Dictionary<string, HashSet<ColorThemeControlBase>> RegisteredColorID = new Dictionary<string, HashSet<ColorThemeControlBase>>();
		/// <summary>
		/// Theme-bound controls, keyed by ThemeID and then ColorID.
		/// </summary>
		public Dictionary<string, Dictionary<string, HashSet<ColorThemeControlBase>>> RegisteredThemeID = new Dictionary<string, Dictionary<string, HashSet<ColorThemeControlBase>>>();

		public void AddColorThemeControl(ColorThemeControlBase control)
		{
			if (control.UseAllColors)
			{
				if(!RegisteredColorID.ContainsKey(control.ColorID))
				{
					RegisteredColorID.Add(control.ColorID, new HashSet<ColorThemeControlBase>());
				}
				RegisteredColorID[control.ColorID].Add(control);
			}
			else
			{
				if (!RegisteredThemeID.ContainsKey(control.ThemeID))
				{
					RegisteredThemeID.Add(control.ThemeID, new Dictionary<string, HashSet<ColorThemeControlBase>>());
				}

				Dictionary<string, HashSet<ColorThemeControlBase>> hash = RegisteredThemeID[control.ThemeID];

				if (!hash.ContainsKey(control.ColorID))
				{
					hash.Add(control.ColorID, new HashSet<ColorThemeControlBase>());
				}
				hash[control.ColorID].Add(control);
			}
		}

		public void RemoveColorThemeControl(ColorThemeControlBase control)
		{
			// Lookups use the control's current UseAllColors, ThemeID and ColorID, so these must
			// still match the values used when it was added. Otherwise it stays registered.
			if (control.UseAllColors)
			{
				if (RegisteredColorID.ContainsKey(control.ColorID))
				{
					RegisteredColorID[control.ColorID].Remove(control);
				}
			}
			else
			{
				if (RegisteredThemeID.ContainsKey(control.ThemeID) && RegisteredThemeID[control.ThemeID].ContainsKey(control.ColorID))
				{
					RegisteredThemeID[control.ThemeID][control.ColorID].Remove(control);
				}
			}
		}

		public void UpdateColor(string themeID, string colorID, Color newColor)
		{
			// Any-theme controls respond to the color ID whichever theme changed. For example, a
			// change to "BG" in Light also recolors UseAllColors controls that show "BG" from
			// Dark.
			if (RegisteredColorID.ContainsKey(colorID))
			{
				HashSet<ColorThemeControlBase> listControls = RegisteredColorID[colorID];

				foreach (ColorThemeControlBase control in listControls)
				{
					control.ApplyExplicitColor(newColor);
				}
			}

			if (RegisteredThemeID.ContainsKey(themeID) && RegisteredThemeID[themeID].ContainsKey(colorID))
			{
				HashSet<ColorThemeControlBase> listControls = RegisteredThemeID[themeID][colorID];

				foreach (ColorThemeControlBase control in listControls)
				{
					control.ApplyExplicitColor(newColor);
				}
			}
		}
	}
}
