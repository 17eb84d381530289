/*
 * Keeps a play-mode registry of font controls so that a font change can be pushed to them.
 * Controls that use all fonts are filed under their font ID alone; all others are filed under
 * theme ID, then font ID. While the application plays,
 * FontThemeDataManager.UpdateFontInSceneObjects forwards changes here, and UpdateFont walks both
 * maps and calls ApplyExplicitFont on each match. Instance finds or creates the single component
 * on first use, while RawInstance returns the cached one without creating it.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Belvaren.Data.FontTheme
{
    /// <summary>
    /// This is for registering dynamic objects such as spawned text on ID, and updating any existing objects on change of data
    /// for dynamic data change such as color blind mode. 
    /// </summary>
    public class RuntimeFontThemeDataManager : MonoBehaviour
    {
        
        /// <summary>
        /// Unity's null check treats a destroyed component as null, so Instance finds or creates a
        /// replacement on the next access.
        /// </summary>
        private static RuntimeFontThemeDataManager _instance; 
        //mapping FontThemeControlBase.FontID -> Objs
        public Dictionary<string, HashSet<FontThemeControlBase>> RegisteredFontID = new Dictionary<string, HashSet<FontThemeControlBase>>();
        // mapping ThemeID -> FontThemeControlBase.FontID -> Objs
        public Dictionary<string, Dictionary<string, HashSet<FontThemeControlBase>>> RegisteredThemeID = new Dictionary<string, Dictionary<string, HashSet<FontThemeControlBase>>>();

        
        /// <summary>
        /// Returns only the cached component, never searching the scene or creating one, so it can
        /// be null.
        /// </summary>
        public static RuntimeFontThemeDataManager RawInstance
        {
            get
            {
                return _instance;
            }
        }
        public static RuntimeFontThemeDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // An existing component in the scene is reused first, and a new GameObject
                    // holding one is created only when none is found.
                    _instance = FindObjectOfType<RuntimeFontThemeDataManager>();
                    if (_instance == null)
                    {
                        _instance = new GameObject("RuntimeFontThemeDataManager").AddComponent<RuntimeFontThemeDataManager>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Add a font theme control to the dictionaries, called by the FontThemeControlBase mono script
        /// </summary>
        /// <param name="control"></param>
        public void AddFontThemeControl(FontThemeControlBase control)
        {
            // The branch is chosen from UseAllFonts at registration time. Removal takes the same
            // branch from the control's fields at that moment, so FontID, ThemeID and UseAllFonts
            // must be unchanged between add and remove for the entry to be found.
            if (control.UseAllFonts)
            {
                if (!RegisteredFontID.ContainsKey(control.FontID))
                {
                    RegisteredFontID.Add(control.FontID, new HashSet<FontThemeControlBase>());
                }

                // The HashSet ignores a second registration of the same control.
                RegisteredFontID[control.FontID].Add(control);
            }
            else
            {
                if (!RegisteredThemeID.ContainsKey(control.ThemeID))
                {
                    RegisteredThemeID.Add(control.ThemeID, new Dictionary<string, HashSet<FontThemeControlBase>>());
                }

                Dictionary<string, HashSet<FontThemeControlBase>> newDict = RegisteredThemeID[control.ThemeID];
                if (!newDict.ContainsKey(control.FontID))
                {
                    newDict.Add(control.FontID, new HashSet<FontThemeControlBase>());
                }

                newDict[control.FontID].Add(control);
            }
        }
        /// <summary>
        /// Remote a font theme control from dictionaries, called by the FontThemeControlBase mono script
        /// </summary>
        /// <param name="control"></param>
        public void RemoveFontThemeControl(FontThemeControlBase control)
        {
            if (control.UseAllFonts)
            {
                if (RegisteredFontID.ContainsKey(control.FontID))
                {
                    RegisteredFontID[control.FontID].Remove(control);
                }
            }
            else
            {
                // Both levels are checked, so an unknown theme or font ID does nothing; emptied
                // sets and theme maps stay in place.
                if (RegisteredThemeID.ContainsKey(control.ThemeID) && RegisteredThemeID[control.ThemeID].ContainsKey(control.FontID))
                {
                    RegisteredThemeID[control.ThemeID][control.FontID].Remove(control);
                }
            }
        }

        public void UpdateFont(string themeID, string fontID, Font newFont)
        {
            // A control filed under its font ID alone matches any theme. For example, a change to
            // theme A, font ID "Title" first updates every all-fonts control with FontID "Title",
            // then the theme A / "Title" set.
            if (RegisteredFontID.ContainsKey(fontID))
            {
                HashSet<FontThemeControlBase> updateThese = RegisteredFontID[fontID];
                foreach (FontThemeControlBase fontThemeControlBase in updateThese)
                {
                    fontThemeControlBase.ApplyExplicitFont(newFont);
                }
            }

            if (RegisteredThemeID.ContainsKey(themeID) && RegisteredThemeID[themeID].ContainsKey(fontID))
            {
                HashSet<FontThemeControlBase> updateThese = RegisteredThemeID[themeID][fontID];
                foreach (FontThemeControlBase fontThemeControlBase in updateThese)
                {
                    fontThemeControlBase.ApplyExplicitFont(newFont);
                }
            }
        }
    }
}
