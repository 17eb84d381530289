/*
 * Applies theme fonts to the UI Text on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvaren.Data.FontTheme
{
	[RequireComponent(typeof(Text))]
	public class FontThemeControlUIText : FontThemeControlBase
	{
		[SerializeField]
		private Text _myText;

		public Text MyText
		{
			get
			{
				// Fills the reference with GetComponent when it was never serialized, then caches
				// it.
				if (_myText == null)
				{
					_myText = GetComponent<Text>();
				}
				return _myText;
			}
		}

		private void Reset()
		{
			_myText = GetComponent<Text>();
		}

		public override void ApplyExplicitFont(Font font)
		{
			MyText.font = font;
		}
	}
}
