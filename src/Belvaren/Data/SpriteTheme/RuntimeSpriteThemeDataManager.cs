/*
 * Keeps one scene-wide registry of live sprite theme controls, so that sprites changed during play
 * reach them without a scene search. Controls add themselves when they are enabled and leave when
 * they are disabled. A sprite change calls UpdateSprite, which pushes the new sprite to every
 * control registered under the matching keys. Controls with UseAllSprites are indexed by sprite ID
 * alone; the rest are indexed by theme ID and then sprite ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Data.SpriteTheme
{
    public class RuntimeSpriteThemeDataManager : MonoBehaviour
    {
        /// <summary>
        /// Unity's overloaded null check treats a destroyed manager as null, so Instance then finds
        /// or creates a replacement.
        /// </summary>
        private static RuntimeSpriteThemeDataManager _instance;
        /// <summary>
        /// Returns the cached manager without searching for one or creating one, so a control that
        /// is being disabled can check it without spawning a new GameObject.
        /// </summary>
        public static RuntimeSpriteThemeDataManager RawInstance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// Resolves the manager lazily: first any existing one in the loaded scenes, otherwise a
        /// new GameObject that carries the component.
        /// </summary>
        public static RuntimeSpriteThemeDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<RuntimeSpriteThemeDataManager>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(nameof(RuntimeSpriteThemeDataManager)).AddComponent<RuntimeSpriteThemeDataManager>();
                    }
                }
                return _instance;
            }
        }

        // Register spriteID => sprite ThemeControl
        public Dictionary<string, HashSet<SpriteThemeControlBase>> RegisteredSpriteID = new Dictionary<string, HashSet<SpriteThemeControlBase>>();

        // Register themeID => spriteID => sprite ThemeControl 
        public Dictionary<string, Dictionary<string, HashSet<SpriteThemeControlBase>>> RegisteredThemeID = new Dictionary<string, Dictionary<string, HashSet<SpriteThemeControlBase>>>();

        /// <summary>
        /// Each set is created on first use of its key. Adding the same control twice has no effect
        /// because HashSet ignores duplicates.
        /// </summary>
        public void AddSpriteThemeControl(SpriteThemeControlBase control)
        {
            if (control.UseAllSprites)
            {
                if (!RegisteredSpriteID.ContainsKey(control.SpriteID))
                {
                    RegisteredSpriteID.Add(control.SpriteID, new HashSet<SpriteThemeControlBase>());
                }
                RegisteredSpriteID[control.SpriteID].Add(control);
            }
            else
            {
                if (!RegisteredThemeID.ContainsKey(control.ThemeID))
                {
                    var newRegisteredSpriteIDDictionary = new Dictionary<string, HashSet<SpriteThemeControlBase>>();
                    RegisteredThemeID.Add(control.ThemeID, newRegisteredSpriteIDDictionary);
                }
                var registeredSpriteIDDictionary = RegisteredThemeID[control.ThemeID];
                if (!registeredSpriteIDDictionary.ContainsKey(control.SpriteID))
                {
                    registeredSpriteIDDictionary.Add(control.SpriteID, new HashSet<SpriteThemeControlBase>());
                }
                registeredSpriteIDDictionary[control.SpriteID].Add(control);
            }
        }
        /// <summary>
        /// Looks the control up by its current IDs and UseAllSprites flag, so these must still
        /// match the values it had when it was added. Emptied sets stay in the dictionaries.
        /// </summary>
        public void RemoveSpriteThemeControl(SpriteThemeControlBase control)
        {
            if (control.UseAllSprites)
            {
                if (RegisteredSpriteID.ContainsKey(control.SpriteID))
                {
                    RegisteredSpriteID[control.SpriteID].Remove(control);
                }
            }
            else
            {
                if (RegisteredThemeID.ContainsKey(control.ThemeID) && RegisteredThemeID[control.ThemeID].ContainsKey(control.SpriteID))
                {
                    RegisteredThemeID[control.ThemeID][control.SpriteID].Remove(control);
                }
            }
        }

        /// <summary>
        /// Both registries are checked independently. A UseAllSprites control with this sprite ID
        /// is updated whatever the theme, and a theme control is updated only when its theme
        /// matches. Example: themeID "A" with spriteID "x" reaches the all-sprites controls under
        /// "x" and the theme controls under "A"/"x", but not those under "B"/"x".
        /// </summary>
        public void UpdateSprite(string themeID, string spriteID, Sprite newSprite)
        {
            if (RegisteredSpriteID.ContainsKey(spriteID))
            {
                HashSet<SpriteThemeControlBase> controlSet = RegisteredSpriteID[spriteID];
                foreach (var control in controlSet)
                {
                    control.ApplyExplicitSprite(newSprite);
                }
            }
            if (RegisteredThemeID.ContainsKey(themeID) && RegisteredThemeID[themeID].ContainsKey(spriteID))
            {
                HashSet<SpriteThemeControlBase> controlSet = RegisteredThemeID[themeID][spriteID];
                foreach (var control in controlSet)
                {
                    control.ApplyExplicitSprite(newSprite);
                }
            }
        }
    }
}
