/*
 * Sums, averages and weighted random index picks over float or int arrays. Each Select adds up its
 * weights, draws a number within that total and walks the array subtracting weights until the
 * remainder runs out.
 */
using UnityEngine;

public static class RandomUtilities 
{
	public static float Sum(params float[] values)
	{
		float temp = 0.0f;
		for(int i = 0; i < values.Length; i++)
		{
			temp += values[i];
		}
		return temp;
	}

	public static float Average(params float[] values)
	{
		if(values.Length > 0)
		{
			return Sum(values) / values.Length;
		}
		return 0.0f;
	}

	public static int Sum(params int[] values)
	{
		int temp = 0;
		for(int i = 0; i < values.Length; i++)
		{
			temp += values[i];
		}
		return temp;
	}

	public static float Average(params int[] values)
	{
		if(values.Length > 0)
		{
			return Sum(values) * 1.0f / values.Length;
		}
		return 0.0f;
	}


	//Experimental Random Choice using chances
	public static int Select(params float[] chances)
	{
		float sum = Sum(chances);
		float randNumber = Random.value * sum;
		
		for(int i = 0; i < chances.Length; i++)
		{
			randNumber -= chances[i];
			if(randNumber <= 0.0f)
			{
				return i;
			}
		}
		return chances.Length - 1;
	}

	public static int Select(params int[] buckets)
	{
		int sum = Sum(buckets);
		// Integer Random.Range leaves out the max, so the draw is 0 to sum−1; with buckets {2,3},
		// draws 0–1 give index 0 and draws 2–4 give index 1.
		int randNumber = Random.Range(0, sum);

		for(int i = 0; i < buckets.Length; i++)
		{
			randNumber -= buckets[i];
			if(randNumber < 0)
			{
				return i;
			}
		}
		return buckets.Length - 1;
	}
}
