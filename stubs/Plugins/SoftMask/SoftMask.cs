// Stand-in for the SoftMask UI component (namespace SoftMasking): keeps its settings; nothing is masked or drawn.
using UnityEngine;

namespace SoftMasking
{
	public class SoftMask : MonoBehaviour
	{
		[SerializeField] private Rect m_TextureUVRect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The part of the mask texture used, in UV space (0..1); panning it moves the mask.</summary>
		public Rect textureUVRect
		{
			get { return m_TextureUVRect; }
			set { m_TextureUVRect = value; }
		}
	}
}
