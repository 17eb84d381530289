/*
 * Serializable pairing of a font ID with a Font asset, empty by default.
 */
using UnityEngine;

namespace Belvaren.Data.FontTheme
{
	[System.Serializable]
	public class FontIDPair
	{
		public string ID;
		public Font Font;

		public FontIDPair()
		{
			ID = string.Empty;
			Font = null;
		}
	}
}
