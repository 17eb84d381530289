/*
 * Holds one theme's named color samplers and resolves an id to a color through a cached
 * dictionary. The dictionary is rebuilt lazily whenever it is missing or its size differs from the
 * list. Unknown ids return DefaultColor.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[CreateAssetMenu(menuName = "Data/Themes/ColorSamplerData", fileName = "ColorSamplerData")]
public class ColorSamplerData : ScriptableObject
{
    public string ThemeID = "DefaultSamplerDataID";
    public Color DefaultColor = Color.white; //default fallback
    public List<ColorSampler> ColorSamplerList = new List<ColorSampler>();

    /// <summary>
    /// Built at runtime from ColorSamplerList; see CheckRebuildDictionary.
    /// </summary>
    private Dictionary<string, ColorSampler> _colorIDPairDictionary;

    public bool HasID(string id)
    {
        CheckRebuildDictionary();
        return _colorIDPairDictionary.ContainsKey(id);
    }
    
    private void CheckRebuildDictionary()
    {
        // A rebuild happens only on null or a count mismatch, so edits that keep the list the same
        // length reuse the existing mapping.
        if (_colorIDPairDictionary == null || _colorIDPairDictionary.Keys.Count != ColorSamplerList.Count)
        {
            if (_colorIDPairDictionary == null)
            {
                _colorIDPairDictionary = new Dictionary<string, ColorSampler>();
            }
            else
            {
                _colorIDPairDictionary.Clear();
            }

            for (int i = 0; i < ColorSamplerList.Count; i++)
            {
                // Add throws on a duplicate ID, so each sampler ID in the list must be unique.
                _colorIDPairDictionary.Add(ColorSamplerList[i].ID, ColorSamplerList[i]);
            }
        }
    }

    public Color GetColorByID(string id)
    {
        CheckRebuildDictionary();
        
        if (_colorIDPairDictionary.ContainsKey(id))
        {
            // The sampler chooses the color, so repeated calls with the same id can return
            // different colors.
            return _colorIDPairDictionary[id].GetRandomColor();
        }
        
        Debug.LogWarning("Color with the id " + $"\"{id}\"" + " not found, returning default " + Color.white);
        return DefaultColor;
    }

    public List<string> GetColorIDs()
    {
        List<string> result = new List<string>();
        for (int i = 0; i < ColorSamplerList.Count; i++)
        {
            result.Add(ColorSamplerList[i].ID);
        }
        return result;
    }
}
