/*
 * Tween settings that add from and to rotation vectors plus target, local and relative flags.
 */
using System;
using UnityEngine;

[Serializable]
public class GoTweenExtendedDataRotation : GoTweenExtendedData
{
	[Header( "Rotation Properties" )]
	public Vector3 From = Vector3.zero;
    public Vector3 To = Vector3.up;
    public bool IsTo = true;
    public bool IsLocal = true;
    public bool IsRelative;
}
