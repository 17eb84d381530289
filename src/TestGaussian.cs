/*
 * Editor test for Vector2Extension.NextGaussianLimited6Sigma. Test draws Iterations samples over
 * Range and records their average, minimum and maximum. It also sorts them into CountSteps + 1
 * buckets that OnDrawGizmosSelected draws as a scaled histogram. TestPerf only times the calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestGaussian : MonoBehaviour
{
    public float ScaleY;
    public float Average;
    public float Min;
    public float Max;
    public int Iterations = 100;
    public List<float> Values = new List<float>();
    private Dictionary<int, int> dict = new Dictionary<int, int>();
    public int CountSteps = 10;
    public Vector2 Range = new Vector2(0f, 1f);
    public float PlusLength = 0.1f;
    public Color PlusColor = Color.green;

    /// <summary>
    /// Heights are normalized to the fullest bucket, so that bucket is drawn at ScaleY above the
    /// object; with no data nothing is drawn.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        int max = 0;
        foreach (var pair in dict)
        {
            if(pair.Value > max)
            {
                max = pair.Value;
            }
        }
        foreach (var pair in dict)
        {
            // A bucket's x offset is Min + key / CountSteps * (Max - Min). With Min 2, Max 4 and
            // CountSteps 10, key 6 sits 3.2 units to the right.
            GizmoUtilities.DrawX(transform.position + (Min + ((float)pair.Key / CountSteps) * (Max - Min)) * Vector3.right
                + (float)pair.Value*Vector3.up/ max * ScaleY, 
                PlusLength, PlusColor);
        }
    }

    [ContextMenu("Test Perf")]
    void TestPerf()
    {
        // Logs total and per-call seconds from realtimeSinceStartup, then the last sample.
        float start = Time.realtimeSinceStartup;
        float result = 0;
        for (int i = 0; i < Iterations; i++)
        {
            result = Vector2Extension.NextGaussianLimited6Sigma(Range);
        }
        float end = Time.realtimeSinceStartup;
        Debug.Log((end - start).ToString("0.0000") + " for " + Iterations + " times, avg = " + ((end - start)/Iterations).ToString("0.0000000"));
        Debug.Log(result);
    }

    [ContextMenu("Test")]
    void Test()
    {
        dict.Clear();
        Values.Clear();
        for (int i = 0; i < Iterations; i++)
        {
            Values.Add(Vector2Extension.NextGaussianLimited6Sigma(Range));
        }
        Average = 0;
        Min = float.MaxValue;
        Max = float.MinValue;
        for (int i = 0; i < Values.Count; i++)
        {
            float value = Values[i];
            Average += value;
            if (value < Min)
            {
                Min = value;
            }
            if (value > Max)
            {
                Max = value;
            }
        }
        for (int i = 0; i < Values.Count; i++)
        {
            float value = Values[i];
            // Min and Max cover every sampled value at this point. When Min equals Max, InverseLerp gives 0.
            int key = Mathf.RoundToInt(Mathf.InverseLerp(Min, Max, value) * CountSteps);
            if (dict.ContainsKey(key))
            {
                dict[key] += 1;
            }
            else
            {
                dict.Add(key, 1);
            }
        }
        // With no samples, Average stays 0 instead of dividing by zero.
        if (Values.Count > 0)
        {
            Average /= Values.Count;
        }
    }
}
