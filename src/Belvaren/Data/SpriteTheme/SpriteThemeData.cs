/*
 * Theme asset holding a theme ID, a fallback sprite and a list of ID–sprite pairs, with a
 * dictionary built lazily for lookups. ChangeSprite edits a pair and then asks
 * SpriteThemeDataManager to push the new sprite to the scene objects that show it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Data.SpriteTheme
{
    [CreateAssetMenu(menuName = "Data/Themes/SpriteThemeData", fileName = "SpriteThemeData")]
    public class SpriteThemeData : ScriptableObject
    {
        public string ThemeID = "DefaultThemeID";
        public Sprite DefaultSprite;
        public List<SpriteIDPair> SpriteIDPairList = new List<SpriteIDPair>();
        

        /// <summary>
        /// Unity does not serialize Dictionary types, so this field is null after loading until the
        /// first lookup builds it.
        /// </summary>
        Dictionary<string, SpriteIDPair> _spriteIDPairDictionary;

        /// <summary>
        /// Rebuilds only when the dictionary is missing or its key count differs from the list
        /// count, so an edited ID that leaves the count unchanged is not picked up. For duplicate
        /// IDs, the first entry in list order is kept.
        /// </summary>
        private void CheckRebuildDictionary()
        {
            if (_spriteIDPairDictionary == null || _spriteIDPairDictionary.Keys.Count != SpriteIDPairList.Count)
            {
                if (_spriteIDPairDictionary == null)
                {
                    _spriteIDPairDictionary = new Dictionary<string, SpriteIDPair>();
                }
                else
                {
                    _spriteIDPairDictionary.Clear();
                }
                for (int i = 0; i < SpriteIDPairList.Count; i++)
                {
                    if (!_spriteIDPairDictionary.ContainsKey(SpriteIDPairList[i].ID))
                    {
                        _spriteIDPairDictionary.Add(SpriteIDPairList[i].ID, SpriteIDPairList[i]);
                    }
                }
            }
        }

        public bool HasID(string id)
        {
            CheckRebuildDictionary();
            return _spriteIDPairDictionary.ContainsKey(id);
        }

        /// <summary>
        /// An unknown ID logs a warning and returns DefaultSprite, which may be null.
        /// </summary>
        public Sprite GetSpriteByID(string id)
        {
            CheckRebuildDictionary();
            if (_spriteIDPairDictionary.ContainsKey(id))
            {
                return _spriteIDPairDictionary[id].Sprite;
            }
            Debug.LogWarning($"Sprite with the id \"{id}\" not found, returning default " + (DefaultSprite==null? "null" : DefaultSprite.name));
            return DefaultSprite;
        }
        /// <summary>
        /// Reads from the list rather than the dictionary, so duplicates and list order are kept.
        /// </summary>
        public List<string> GetSpriteIDs()
        {
            List<string> keys = new List<string>();
            for (int i = 0; i < SpriteIDPairList.Count; i++)
            {
                keys.Add(SpriteIDPairList[i].ID);
            }
            return keys;
        }
        /// <summary>
        /// The dictionary holds the same SpriteIDPair objects as the list, because the pair is a
        /// class, so this write also changes the list entry. An unknown ID is ignored and nothing
        /// is pushed.
        /// </summary>
        public void ChangeSprite(string id, Sprite newValue)
        {
            if (HasID(id))
            {
                _spriteIDPairDictionary[id].Sprite = newValue;

                UpdateSprite(id, newValue);
            }
        }

        public void UpdateSprite(string spriteID, Sprite newValue)
        {
            SpriteThemeDataManager.Instance.UpdateSpriteInSceneObjects(ThemeID, spriteID, newValue);
        }
    }


    [Serializable]
    public class SpriteIDPair
    {
        public string ID;
        public Sprite Sprite;

        public SpriteIDPair()
        {
            ID = string.Empty;
            Sprite = null;
        }
    }
}
