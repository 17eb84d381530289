/*
 * Base for components that show a sprite looked up by ID. When enabled, a control may fetch and
 * apply its sprite from SpriteThemeDataManager, and it may register with the runtime manager so
 * that later changes reach it. Subclasses only decide how a sprite is displayed.
 */
using UnityEngine;

namespace Belvaren.Data.SpriteTheme
{
    public abstract class SpriteThemeControlBase : MonoBehaviour
    {
        [Header("Data")]
        public bool UseAllSprites = true;
        public string ThemeID = "ThemeID";
        public string SpriteID = "TestID";

        [Header("Runtime")]
        public bool ApplySpriteOnEnable = true;
        public bool RegisterForRuntimeChange = false;


        public virtual void OnEnable()
        {
            if (ApplySpriteOnEnable)
            {
                ApplyDataSprite();
            }

            if (RegisterForRuntimeChange)
            {
                RuntimeSpriteThemeDataManager.Instance.AddSpriteThemeControl(this);
            }
        }

        /// <summary>
        /// Checking RawInstance avoids creating a manager just to unregister, for example when
        /// objects are torn down together.
        /// </summary>
        public virtual void OnDisable()
        {
            if (RegisterForRuntimeChange && RuntimeSpriteThemeDataManager.RawInstance != null)
            {
                RuntimeSpriteThemeDataManager.Instance.RemoveSpriteThemeControl(this);
            }
        }

        /// <summary>
        /// With UseAllSprites the ID is searched across every theme in list order; otherwise only
        /// the named theme is used. Both paths fall back to a default sprite.
        /// </summary>
        public virtual Sprite GetDataSprite()
        {
            if (UseAllSprites)
            {
                return SpriteThemeDataManager.Instance.GetByID(SpriteID);
            }
            return SpriteThemeDataManager.Instance.GetByID(ThemeID, SpriteID);
        }

        public virtual void ApplyDataSprite()
        {
            ApplyExplicitSprite(GetDataSprite());
        }

        public abstract void ApplyExplicitSprite(Sprite sprite);
    }
}
