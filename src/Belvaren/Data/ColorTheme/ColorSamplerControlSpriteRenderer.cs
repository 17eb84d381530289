/*
 * Paints a SpriteRenderer with the color chosen by the shared color sampler logic. The renderer
 * reference is filled on Reset or looked up lazily on first use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvaren.Data.ColorTheme
{
    /// <summary>
    /// Requiring the component means the GetComponent lookups below have a SpriteRenderer to find.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class ColorSamplerControlSpriteRenderer : ColorSamplerControlBase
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
        /// Unity calls Reset in the editor when the component is added or reset, so the inspector
        /// field starts filled.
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
