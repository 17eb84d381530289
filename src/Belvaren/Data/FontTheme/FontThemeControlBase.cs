/*
 * Base for components that take a font from FontThemeDataManager and set it on a target through
 * ApplyExplicitFont. On enable it can apply the stored font and register with
 * RuntimeFontThemeDataManager. On disable it unregisters.
 */
using UnityEngine;

namespace Belvaren.Data.FontTheme
{
	public abstract class FontThemeControlBase : MonoBehaviour
	{
		public bool RegisterForRuntimeChange;

		[Header("Data")]
		public bool UseAllFonts = true;
		public string ThemeID = "ThemeID";
		public string FontID = "TestID";

		[Header("Runtime")]
		public bool ApplyFontOnEnable = true;

		public virtual void OnEnable()
		{
			if(ApplyFontOnEnable)
			{
				ApplyDataFont();
			}

			if(RegisterForRuntimeChange)
			{
				RuntimeFontThemeDataManager.Instance.AddFontThemeControl(this);
			}
		}

		public virtual void OnDisable()
		{
			// RawInstance is checked so that no manager is reached through Instance when none is
			// set.
			if (RegisterForRuntimeChange && RuntimeFontThemeDataManager.RawInstance != null)
			{
				RuntimeFontThemeDataManager.Instance.RemoveFontThemeControl(this);
			}
		}

		public abstract void ApplyExplicitFont(Font font);

		public virtual Font GetDataFont()
		{
			// With UseAllFonts the ID is looked up across all themes; otherwise only within
			// ThemeID.
			if (UseAllFonts)
			{
				return FontThemeDataManager.Instance.GetFontByID(FontID);
			}
			return FontThemeDataManager.Instance.GetFontByThemeAndFontID(ThemeID, FontID);
		}

		public virtual void ApplyDataFont()
		{
			ApplyExplicitFont(GetDataFont());
		}
	}
}
