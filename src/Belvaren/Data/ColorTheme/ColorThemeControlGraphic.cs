/*
 * Applies theme colors to the UI Graphic on the same GameObject by setting its color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvaren.Data.ColorTheme
{
	[RequireComponent(typeof(Graphic))]
	public class ColorThemeControlGraphic : ColorThemeControlBase
	{
		[SerializeField]
		private Graphic _myGraphic;

		public Graphic MyGraphic
		{
			get
			{
				// Falls back to GetComponent when the serialized reference was never set, and
				// caches the result.
				if (_myGraphic == null)
				{
					_myGraphic = GetComponent<Graphic>();
				}
				return _myGraphic;
			}
		}

		private void Reset()
		{
			_myGraphic = GetComponent<Graphic>();
		}

		public override void ApplyExplicitColor(Color color)
		{
			MyGraphic.color = color;
		}
	}
}
