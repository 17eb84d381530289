/*
 * Tween settings that add a gradient and a shared-material flag to the common ones.
 */
using System;
using UnityEngine;

[Serializable]
public class GoTweenExtendedDataColorGradient : GoTweenExtendedData
{
	[Header( "Color Gradient Properties" )]
    public bool IsSharedMaterial = true;
    public Gradient Gradient;
}
