/*
 * Base for components that take a color from ColorThemeDataManager and push it onto a target
 * through ApplyExplicitColor. On enable it can apply the stored color and register with
 * RuntimeColorThemeDataManager for live changes. On disable it unregisters.
 */
using UnityEngine;

namespace Belvaren.Data.ColorTheme
{
	public abstract class ColorThemeControlBase : MonoBehaviour
	{
		public bool RegisterForRuntimeChange;

		[Header("Data")]
		public bool UseAllColors = true;
		public string ThemeID = "ThemeID";
		public string ColorID = "TestID";

		[Header("Runtime")]
		public bool ApplyColorOnEnable = true;

		public virtual void OnEnable()
		{
			if(ApplyColorOnEnable)
			{
				ApplyDataColor();
			}

			if(RegisterForRuntimeChange)
			{
				RuntimeColorThemeDataManager.Instance.AddColorThemeControl(this);
			}
		}

		public virtual void OnDisable()
		{
			// RawInstance is checked rather than Instance so that disabling during teardown does
			// not create a new manager GameObject.
			if (RegisterForRuntimeChange && RuntimeColorThemeDataManager.RawInstance != null)
			{
				RuntimeColorThemeDataManager.Instance.RemoveColorThemeControl(this);
			}
		}

		public abstract void ApplyExplicitColor(Color color);

		public virtual Color GetDataColor()
		{
			if (UseAllColors)
			{
				return ColorThemeDataManager.Instance.GetColorByID(ColorID);
			}
			return ColorThemeDataManager.Instance.GetColorByThemeAndColorID(ThemeID, ColorID);
		}

		public virtual void ApplyDataColor()
		{
			ApplyExplicitColor(GetDataColor());
		}
	}
}
