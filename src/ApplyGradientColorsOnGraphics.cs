/*
 * Colours each listed UI graphic by sampling the gradient at evenly spaced points from 0 to 1 in
 * list order, or reversed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ApplyGradientColorsOnGraphics : MonoBehaviour
{
    public Gradient GradientToApply;
    public bool SampleReverse;
    public List<Graphic> GraphicsList = new List<Graphic>();

    [ContextMenu("Apply")]
    public void Apply()
    {
        for (int i = 0; i < GraphicsList.Count; i++)
        {
            // With 5 graphics, i = 0..4 gives 0, 0.25, 0.5, 0.75, 1; a single graphic samples 0,
            // which avoids dividing by zero.
            float sampleValue = GraphicsList.Count > 1 ? (float) i / (float) ( GraphicsList.Count - 1) : 0f;

            if (SampleReverse)
                sampleValue = 1 - sampleValue;

            GraphicsList[i].color = GradientToApply.Evaluate(sampleValue);
        }
    }
}
