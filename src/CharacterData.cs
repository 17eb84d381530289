/*
 * Character asset holding an ID, a display name, a default portrait and per-emotion portraits. A
 * cached map from emotion ID to sprite serves lookups and falls back to the default portrait.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Data/Story Dialog/Character Data", fileName = "CharacterData")]
public class CharacterData : ScriptableObject
{
    public string ID;

    [Header("Display Data")]
    public string DisplayName;

    /// <summary>
    /// Lets data saved under the field name PortraitImageSprite load into this field.
    /// </summary>
    [FormerlySerializedAs("PortraitImageSprite")]
    [SerializeField]
    private Sprite _defaultPortraitSprite;

    public List<EmotionSpriteData> EmotionSprites = new List<EmotionSpriteData>();

    [Serializable]
    public struct EmotionSpriteData
    {
        public string EmotionID;
        public Sprite EmotionSprite;
    }

    /// <summary>
    /// Kept out of serialization, so the cache is rebuilt from EmotionSprites after each load.
    /// </summary>
    [NonSerialized]
    private Dictionary<string, Sprite> _emotionSpriteMap;
    [NonSerialized]
    private int _lastKeyCount = -1;

    /// <summary>
    /// Rebuilds when the list count differs from the count at the last build. Dictionary.Add throws
    /// if two entries share an EmotionID or if an EmotionID is null.
    /// </summary>
    private void CheckBuildDictionary()
    {
        if (_emotionSpriteMap == null || EmotionSprites.Count != _lastKeyCount)
        {
            _emotionSpriteMap = new Dictionary<string, Sprite>(EmotionSprites.Count);
            for (int i = 0; i < EmotionSprites.Count; i++)
            {
                _emotionSpriteMap.Add(EmotionSprites[i].EmotionID, EmotionSprites[i].EmotionSprite);
            }
            _lastKeyCount = EmotionSprites.Count;
        }
    }

    public bool HasEmotion(string emotionID)
    {
        CheckBuildDictionary();
        return _emotionSpriteMap.ContainsKey(emotionID);
    }

    /// <summary>
    /// Null or empty IDs return the default portrait without building the map. Unknown IDs also
    /// fall back to the default portrait.
    /// </summary>
    public Sprite GetSpriteForEmotion(string emotionID)
    {
        if (string.IsNullOrEmpty(emotionID))
        {
            return _defaultPortraitSprite;
        }

        CheckBuildDictionary();
        Sprite result = null;
        if (!_emotionSpriteMap.TryGetValue(emotionID, out result))
        {
            result = _defaultPortraitSprite;
        }
        return result;
    }
}
