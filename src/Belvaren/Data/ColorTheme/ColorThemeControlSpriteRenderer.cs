/*
 * Applies theme colors to the SpriteRenderer on the same GameObject by setting its color.
 */
using UnityEngine;

namespace Belvaren.Data.ColorTheme
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class ColorThemeControlSpriteRenderer : ColorThemeControlBase
	{
		[SerializeField]
		private SpriteRenderer _mySpriteRenderer;

		public SpriteRenderer MySpriteRenderer
		{
			get
			{
				if (_mySpriteRenderer == null)
				{
					_mySpriteRenderer = GetComponent<SpriteRenderer>();
				}
				return _mySpriteRenderer;
			}
		}

		/// <summary>
		/// Unity calls Reset in the editor when the component is added or reset, which fills the
		/// serialized reference up front.
		/// </summary>
		private void Reset()
		{
			_mySpriteRenderer = GetComponent<SpriteRenderer>();
		}

		public override void ApplyExplicitColor(Color color)
		{
			MySpriteRenderer.color = color;
		}
	}
}
