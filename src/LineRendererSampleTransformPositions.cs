/*
 * Copies the positions of a parent's children into a LineRenderer when Sample is called,
 * optionally starting with this object's own position.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineRendererSampleTransformPositions : MonoBehaviour
{
    public LineRenderer LineRenderer;
    public Transform PositionSampleParent;
    public bool UseGlobalPosition;
    public bool AddThisAsFirstPoint = true;

    private void Reset()
    {
        LineRenderer = GetComponent<LineRenderer>();
    }

    public void Sample()
    {
        if (LineRenderer != null)
        {
            Transform sampleTarget = PositionSampleParent == null ? transform : PositionSampleParent;
            int offset = 0;
            if (AddThisAsFirstPoint)
            {
                offset += 1;
            }
            // One point per child, plus one in front when AddThisAsFirstPoint is set; offset
            // shifts the child points past that first point.
            LineRenderer.numPositions = sampleTarget.childCount + offset;

            if (AddThisAsFirstPoint)
            {
                // In local mode the first point is (0,0,0), while child points are relative to the
                // sample parent, so they share a space only when that parent is this object.
                Vector3 pos = UseGlobalPosition ? transform.position : Vector3.zero;

                LineRenderer.SetPosition(0, pos);
            }

            for (int i = 0; i < sampleTarget.childCount; i++)
            {
                Transform sampleObject = sampleTarget.GetChild(i);
                Vector3 samplePosition;
                if (UseGlobalPosition)
                {
                    samplePosition = sampleObject.position;
                }
                else
                {
                    samplePosition = sampleObject.localPosition;
                }
                LineRenderer.SetPosition(offset + i, samplePosition);
            }
        }
        else
        {
            Debug.LogError("Line Renderer is null");
        }
    }
}
