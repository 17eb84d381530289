/*
 * Applies themed sprites to a UI Image on the same GameObject, which RequireComponent keeps
 * present.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvaren.Data.SpriteTheme
{
    [RequireComponent(typeof(Image))]
    public class SpriteThemeControlImage : SpriteThemeControlBase
    {
        [SerializeField]
        private Image _myImage;
        /// <summary>
        /// Fetches the Image on first use if the serialized reference is empty.
        /// </summary>
        public Image MyImage
        {
            get
            {
                if (_myImage == null)
                {
                    _myImage = GetComponent<Image>();
                }
                return _myImage;
            }
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, which prefills the
        /// reference.
        /// </summary>
        void Reset()
        {
            _myImage = GetComponent<Image>();
        }

        public override void ApplyExplicitSprite(Sprite sprite)
        {
            MyImage.sprite = sprite;
        }
    }
}
