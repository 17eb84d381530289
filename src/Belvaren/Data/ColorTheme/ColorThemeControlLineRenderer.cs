/*
 * Applies theme colors to a LineRenderer's start and end colors, with an optional fixed alpha for
 * each end.
 */
using UnityEngine;

namespace Belvaren.Data.ColorTheme
{
	[RequireComponent(typeof(LineRenderer))]
	public class ColorThemeControlLineRenderer : ColorThemeControlBase
	{
		[SerializeField]
		private LineRenderer _myLineRenderer;

		public bool OverrideAlphas;
		public float StartAlpha = 1;
		public float EndAlpha = 1;

		public LineRenderer MyLineRenderer
		{
			get
			{
				if (_myLineRenderer == null)
				{
					_myLineRenderer = GetComponent<LineRenderer>();
				}
				return _myLineRenderer;
			}
		}

		private void Reset()
		{
			_myLineRenderer = GetComponent<LineRenderer>();
		}

		public override void ApplyExplicitColor(Color color)
		{
			Color colorStart = color;
			Color colorEnd = color;

			// Keeps the theme's RGB but replaces the alpha at each end. For example, red with
			// alpha 0.5, StartAlpha 1 and EndAlpha 0 gives an opaque start fading to a transparent
			// end.
			if(OverrideAlphas)
			{
				colorStart.a = StartAlpha;
				colorEnd.a = EndAlpha;
			}

			MyLineRenderer.startColor = colorStart;
			MyLineRenderer.endColor = colorEnd;
		}
	}
}
