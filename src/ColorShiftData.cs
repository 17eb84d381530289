/*
 * Recolors a color in HSV space, replacing each hue, saturation or value channel whose Keep flag
 * is false with BaseColor's, and alpha likewise.
 */
using System;

using UnityEngine;

[Serializable]
public class ColorShiftData
{
    [Header("Color Properties")]
    public bool KeepHue;
    public bool KeepSaturation = true;
    public bool KeepValue = true;
    public bool KeepAlpha = true;
    public Color BaseColor = Color.white;

    public Color ShiftColor( Color source )
    {
        float sourceHue;
        float sourceSaturation;
        float sourceValue;
        Color.RGBToHSV( source , out sourceHue , out sourceSaturation , out sourceValue );

        float baseHue;
        float baseSaturation;
        float baseValue;
        Color.RGBToHSV( BaseColor , out baseHue , out baseSaturation , out baseValue );

        // Example: source pure red and BaseColor blue with only KeepHue false gives hue 2/3 at
        // red's saturation and value, so pure blue.
        if( KeepHue == false )
        {
            sourceHue = baseHue;
        }

        if( KeepSaturation == false )
        {
            sourceSaturation = baseSaturation;
        }

        if( KeepValue == false )
        {
            sourceValue = baseValue;
        }

        Color newColor = Color.HSVToRGB( sourceHue , sourceSaturation , sourceValue );
        newColor.a = KeepAlpha ? source.a : BaseColor.a;

        return newColor;
    }
}
