/*
 * Fills variables of an entity behavior tree from descriptors set in the inspector. ApplyTo first
 * writes each float variable with a random value drawn from its min–max curve, then writes each
 * Vector3 list variable from its positioner, working through each list in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class BDTreeEntityDescriptor : MonoBehaviour
{
    [System.Serializable]
    public struct MinMaxCurve
    {
        public float Min;
        public float Max;
        public AnimationCurve Curve;

        public float Evaluate(float t)
        {
            // The curve output sets the point between Min and Max. For example, Min 2, Max 6 and a
            // curve value of 0.25 give 2 + 4 × 0.25 = 3. A curve output outside 0–1 gives a value
            // outside the range.
            return Min + (Max - Min) * Curve.Evaluate(t);
        }
    }

    [System.Serializable]
    public struct FloatDescriptor
    {
        public string VariableName;
        public MinMaxCurve Value;
    }

    [System.Serializable]
    public struct Vector3ListDescriptor
    {
        public string VariableName;
        public PositionerAbstract Positioner;
    }

    public List<FloatDescriptor> FloatDescriptors = new List<FloatDescriptor>();
    public List<Vector3ListDescriptor> V3ListDescriptors = new List<Vector3ListDescriptor>();

    public void ApplyTo(EntityBehaviorTree entityBehaviorTree)
    {
        for (int i = 0; i < FloatDescriptors.Count; i++)
            entityBehaviorTree.SetVariableValue(FloatDescriptors[i].VariableName, FloatDescriptors[i].Value.Evaluate(Random.value));
        for (int i = 0; i < V3ListDescriptors.Count; i++)
            entityBehaviorTree.SetVariableValue(V3ListDescriptors[i].VariableName, V3ListDescriptors[i].Positioner.GetPositions(-1));
    }
}
