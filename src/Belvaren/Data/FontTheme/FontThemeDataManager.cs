using System;
using System.Collections.Generic;
using Belvaren.Data.FontTheme;
using UnityEngine;
namespace Belvaren.Data.FontTheme
{
    /// <summary>
    /// Handles the data management just in the editor and putting in the ID's list
    ///
    /// Cross reference the ID's from the list with the code
    ///
    /// Recompiling fonts manager on a level
    /// </summary>
    [CreateAssetMenu(menuName = "Manager/FontThemeDataManager", fileName = "FontThemeDataManager")]
    public class FontThemeDataManager : ScriptableObject , IDataManager<FontThemeData>
    {
        /// <summary>
        /// Name of the asset under a Resources folder; exactly one asset must sit at this path for
        /// Instance to find it.
        /// </summary>
        public static string ResourcePath = "FontThemeDataManager";
        private static FontThemeDataManager _instance;

        public static FontThemeDataManager Instance
        {
            get
            {
                // Loaded lazily on first access; if nothing is found, each later access tries the
                // load again and logs a warning.
                if (_instance == null)
                {
                    LoadInstance();
                }

                if (_instance == null)
                {
                    Debug.LogWarning("Instance is null");
                }

                return _instance;
            }
        }

        private static void LoadInstance()
        {
            // The cast throws if the resource at this path is some other asset type; a missing
            // resource gives null.
            _instance = (FontThemeDataManager)Resources.Load(ResourcePath);
        }
        
        public List<FontThemeData> FontThemeDataList = new List<FontThemeData>();
        
        public Font DefaultFont;

#region Interface

        public List<string> GetIDs()
        {
            List<string> listOfIDs = new List<string>();
            for (int j = 0; j < FontThemeDataList.Count; j++)
            {
                listOfIDs.Add(FontThemeDataList[j].ThemeID);
            }

            return listOfIDs;
        }

        /// <summary>
        /// First theme whose ThemeID matches wins; returns null when none matches.
        /// </summary>
        public FontThemeData GetByID(string id)
        {
            for (int i = 0; i < FontThemeDataList.Count; i++)
            {
                if (FontThemeDataList[i].ThemeID.Equals(id))
                {
                    return FontThemeDataList[i];
                }
            }
            return null;
        }

        public UnityEngine.Object GetObjectByID(string id)
        {
            return GetByID(id);
        }
#endregion

        /// <summary>
        /// Gets all the font ids from a theme ID
        /// </summary>
        /// <param name="theme"></param>
        /// <returns></returns>
        public List<string> GetAllFontIDsFromTheme(string theme)
        {
            // Only the first theme with a matching ThemeID is read; an unknown theme gives an
            // empty list, not null.
            for (int i = 0; i < FontThemeDataList.Count; i++)
            {
                if (FontThemeDataList[i].ThemeID.Equals(theme))
                {
                    return FontThemeDataList[i].GetFontIDs();
                }
            }
            return new List<string>();
        }
        
        /// <summary>
        /// Gets all the font ids in the manager
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllFontIDs()
        {
            // IDs from every theme are concatenated, so an ID used in two themes appears twice.
            List<string> returnList = new List<string>();
            for (int i = 0; i < FontThemeDataList.Count; i++)
            {
                returnList.AddRange(FontThemeDataList[i].GetFontIDs());
            }
            return returnList;
        }

        /// <summary>
        /// Only reports IDs shared across themes, because GetFontByID returns the first theme's
        /// match and hides the others. For example, if "Title" is in themes A and B, the check logs
        /// one duplicate naming A first.
        /// </summary>
        public void CheckForDuplicatesAll()
        {
            Dictionary<string, string> dupeCheckDict = new Dictionary<string, string>();
            Debug.Log($"Started checking duplicate IDs...");
            int foundDupes = 0;
            // An ID repeated inside one theme is also counted here, though that same list would
            // already make the theme's own dictionary throw.
            for (int i = 0; i < FontThemeDataList.Count; i++)
            {
                string theme = FontThemeDataList[i].ThemeID;
                List<string> fontIDs = FontThemeDataList[i].GetFontIDs();
                for (int j = 0; j < fontIDs.Count; j++)
                {
                    string fontID = fontIDs[j];
                    if (dupeCheckDict.ContainsKey(fontID))
                    {
                        Debug.LogWarning($"Duplicate ID [{fontID}] found first in ThemeID [{dupeCheckDict[fontID]}] and in ThemeID [{theme}]");
                        foundDupes++;
                    }
                    else
                    {
                        dupeCheckDict.Add(fontID, theme);
                    }
                }
            }
            Debug.Log($"Finished checking duplicate IDs - {foundDupes} duplicates found.");
        }
        
        /// <summary>
        /// Returns the font by the id, goes thorugh all the themes and checks for ids, first match.
        /// </summary>
        /// <param name="fontID"></param>
        /// <returns></returns>
        public Font GetFontByID(string fontID)
        {
            // Theme order in the list decides which font wins when several themes hold the same
            // ID.
            for(int i = 0; i < FontThemeDataList.Count; i++ )
            {
                if (FontThemeDataList[i].HasID(fontID))
                {
                    return FontThemeDataList[i].GetFontByID(fontID);
                }
            }
            Debug.LogWarning($"Font with the id \"{fontID}\" not found, returning default manager font {( DefaultFont != null ? DefaultFont.name : "null" )}");
            return DefaultFont;
        }
        
        /// <summary>
        /// Get a specific font from the list in a specific font theme
        /// </summary>
        /// <param name="themeID"></param>
        /// <param name="fontID"></param>
        /// <returns></returns>
        public Font GetFontByThemeAndFontID(string themeID, string fontID)
        {
            for(int i = 0; i < FontThemeDataList.Count; i++ )
            {
                if (FontThemeDataList[i].ThemeID.Equals(themeID))
                {
                    // Once the theme matches, a missing font ID falls back to that theme's
                    // DefaultFont, not the manager's.
                    return FontThemeDataList[i].GetFontByID(fontID);
                }
            }
            Debug.LogWarning($"Theme with the id \"{themeID}\" not found, returning default manager font {( DefaultFont != null ? DefaultFont.name : "null" )}");
            return DefaultFont;
        }

        /// <summary>
        /// Changes a font in the font data list, used to make data changes in the editor or from code through the DataModifier.
        /// </summary>
        /// <param name="themeID"></param>
        /// <param name="fontID"></param>
        /// <param name="newFont"></param>
        public void ChangeFontInData(string themeID, string fontID, Font newFont)
        {
            for(int i = 0; i < FontThemeDataList.Count; i++ )
            {
                // There is no break, so every theme sharing this ThemeID is updated.
                if (FontThemeDataList[i].ThemeID.Equals(themeID))
                {
                    FontThemeDataList[i].ChangeFont(fontID, newFont);
                }
            }
        }

        /// <summary>
        /// Called when font is changed in the data, will apply those changes to the scene objects.
        /// </summary>
        /// <param name="themeID"></param>
        /// <param name="fontID"></param>
        /// <param name="newFont"></param>
        public void UpdateFontInSceneObjects(string themeID, string fontID, Font newFont)
        {
            //in scene font theme controls
            if (!Application.isPlaying)
            {
                FontThemeControlBase[] foundObj = FindObjectsOfType<FontThemeControlBase>();
                foreach (FontThemeControlBase fontControl in foundObj)
                {
                    // Controls set to use all fonts match on font ID alone, whatever the theme.
                    if (fontControl.UseAllFonts || fontControl.ThemeID.Equals(themeID))
                    {
                        if (fontControl.FontID.Equals(fontID))
                        {
                            fontControl.ApplyExplicitFont(newFont);
                        }
                    }
                }
            }
            else
            {
                // Instance creates a runtime manager GameObject if none exists, so this call
                // always has a target.
                RuntimeFontThemeDataManager.Instance.UpdateFont(themeID, fontID, newFont);
            }
        }

    }
}
