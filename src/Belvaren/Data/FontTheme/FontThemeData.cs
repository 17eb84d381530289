/*
 * Holds one font theme: a serialized list of ID-to-font pairs, a fallback font, and a dictionary
 * cache for lookups that is built lazily. HasID and GetFontByID rebuild the cache before reading
 * it. ChangeFont writes through the cache into the shared pair, then passes the new font to
 * FontThemeDataManager so that controls showing that theme and font ID receive it.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Belvaren.Data.FontTheme
{
    [CreateAssetMenu(menuName = "Data/Themes/FontThemeData", fileName = "FontThemeData")]
    public class FontThemeData : ScriptableObject
    {
        public string ThemeID = "DefaultThemeID";
        public Font DefaultFont;
        public List<FontIDPair> FontIDPairList = new List<FontIDPair>();
        private Dictionary<string, FontIDPair> _fontIDPairDictionary;

        private void CheckRebuildDictionary()
        {
            // The cache is rebuilt only when it is missing or its key count differs from the list
            // length. A duplicate ID in the list makes Dictionary.Add throw.
            if (_fontIDPairDictionary == null || _fontIDPairDictionary.Keys.Count != FontIDPairList.Count)
            {
                if (_fontIDPairDictionary == null)
                {
                    _fontIDPairDictionary = new Dictionary<string, FontIDPair>();
                }
                else
                {
                    _fontIDPairDictionary.Clear();
                }
                
                for(int i = 0; i < FontIDPairList.Count; ++i)
                {
                    _fontIDPairDictionary.Add(FontIDPairList[i].ID, FontIDPairList[i]);
                }
            }
        }
        
        public bool HasID(string id)
        {
            CheckRebuildDictionary();
            return _fontIDPairDictionary.ContainsKey(id);
        }
        
        public Font GetFontByID(string id)
        {
            CheckRebuildDictionary();
            if (!_fontIDPairDictionary.ContainsKey(id))
            {
                // Unknown IDs fall back to DefaultFont, which may itself be null.
                Debug.LogWarning($"Font with the id \"{id}\" not found, returning default {(DefaultFont != null ? DefaultFont.name : "null")}");
                return DefaultFont;
            }

            return _fontIDPairDictionary[id].Font;
        }

        public List<string> GetFontIDs()
        {
            List<string> list = new List<string>();
            for(int i = 0; i < FontIDPairList.Count; ++i)
            {
                list.Add(FontIDPairList[i].ID);
            }

            return list;
        }
        
        public void ChangeFont(string id, Font newValue)
        {
            if (HasID(id))
            {
                // The pair is the same object held in FontIDPairList, so this also changes the
                // serialized list.
                _fontIDPairDictionary[id].Font = newValue;
                UpdateFont(id, newValue);
            }
        }

        public void UpdateFont(string fontID, Font newValue)
        {
            FontThemeDataManager.Instance.UpdateFontInSceneObjects(ThemeID, fontID, newValue);
        }
    }
}
