/*
 * Adds a z offset to each position, either a distinct multiple of a minimum spacing or a free
 * random value from a range.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PositionerUtilities
{
	/// <summary>
	/// A zero range leaves the positions untouched; otherwise entries are changed in place and
	/// existing z values are added to, not replaced.
	/// </summary>
	public static void PostProcessPositionsZ( GameObject gameObject, Vector2 ZPositionRange, bool EnsureZSeparation, float MinimumZSeparation, ref List< Vector3> positions)
	{
		//zPosition modification
		if( ZPositionRange != Vector2.zero)
		{
			var positionSet = false;
			if( EnsureZSeparation)
			{
				float max = Mathf.Max( ZPositionRange.x, ZPositionRange.y);
				float min = Mathf.Min( ZPositionRange.x, ZPositionRange.y);
				if( max == min)
					Debug.LogWarning( "ZPositionRange has the same limits, change them to ensure minimum z separation", gameObject);
				else if( MinimumZSeparation <= 0f)
					Debug.LogWarning( "MinimumZSeparation has invalid value of " + MinimumZSeparation, gameObject);
				else
				{
					// For example, range (0,2) with separation 0.5 gives stepCount 4, which allows
					// indices 0 to 4, i.e. z values 0, 0.5, 1, 1.5 and 2. The check below needs
					// stepCount to be at least the position count.
					int stepCount = Mathf.FloorToInt( Mathf.Abs( max - min) / MinimumZSeparation);
					
					//check if capable of having all the positions with min separation possible
					if( stepCount < positions.Count)
						Debug.LogWarning( "ZPositionRange " + ZPositionRange.ToString("0.00") + " is not enough for " + positions.Count + " positions with minimum separation of " + MinimumZSeparation.ToString("0.00") + " -> increase the ZPositionRange", gameObject);
					else
					{
						HashSet< int> usedStepIndices = new HashSet< int>();
						for( int i = 0; i < positions.Count; i ++)
						{
							var stepIndex = Random.Range( 0, stepCount + 1);
							// Linear probing that wraps to 0 gives each position a different step.
							while( usedStepIndices.Contains( stepIndex))
							{
								stepIndex ++;
								if( stepIndex > stepCount)
									stepIndex = 0;
							}
							usedStepIndices.Add( stepIndex);
							var randomZ = stepIndex * MinimumZSeparation + min;
							positions[ i] += Vector3.forward * randomZ;
						}
						usedStepIndices.Clear();
						positionSet = true;
					}
				}
			}
			// Reached after any warning, so positions still get random z values from the range.
			if( ! positionSet)
			{
				for( int i = 0; i < positions.Count; i ++)
					positions[ i] += Vector3.forward * ZPositionRange.Random();
			}
		}
	}
}
