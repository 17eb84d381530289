/*
 * Asset that yields a random color from a list, a gradient or a blend between two colors, chosen
 * by sampler type, with DefaultColor as the fallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Themes/ColorSampler", fileName = "ColorSampler")]
public class ColorSampler : ScriptableObject
{
    public ColorSamplerType DefaultSamplerType;

    public Gradient ColorGradient;

    public Color ColorStart;

    public Color ColorEnd;

    public string ID = "DefaultID";
    public Color DefaultColor = Color.white;
    public List<Color> ColorList = new List<Color>();

    public bool StartEndSeparateAlpha = true;

    public Color GetRandomColor()
    {
        return GetRandomColor(DefaultSamplerType);
    }
   
    public Color GetRandomColor(ColorSamplerType samplerType)
    {
        switch (samplerType)
        {
            case ColorSamplerType.ColorList:
                if (ColorList != null && ColorList.Count > 0)
                {
                    // The int overload of Random.Range excludes its upper bound, so the index
                    // stays within the list.
                    return ColorList[UnityEngine.Random.Range(0, ColorList.Count)];
                }

                // A null or empty list falls through to DefaultColor, as does any sampler type
                // without a case.
                break;

            case ColorSamplerType.ColorGradient:
                return ColorGradient.Evaluate(UnityEngine.Random.Range(0.0f, 1.0f));

            case ColorSamplerType.ColorStartEnd:
            {
                if (StartEndSeparateAlpha)
                {
                    // Alpha and RGB use two independent random values; the alpha that Color.Lerp
                    // produces is overwritten.
                    float a = Mathf.Lerp(ColorStart.a, ColorEnd.a, UnityEngine.Random.value);
                    Color col = Color.Lerp(ColorStart, ColorEnd, UnityEngine.Random.value);
                    col.a = a;
                    return col;
                }

                return Color.Lerp(ColorStart, ColorEnd, UnityEngine.Random.Range(0.0f, 1.0f));
            }
        }


        return DefaultColor;
    }
}
