/*
 * Lays out the points of a LineRenderer on a circle of Radius around (0,0), when enabled or from
 * the context menu.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineRendererCircleGenerator : MonoBehaviour
{
    [Header("Read Only")]
    [SerializeField]
    private LineRenderer _myLineRenderer;
    public LineRenderer MyLineRenderer
    {
        get
        {
            if (_myLineRenderer == null)
            {
                _myLineRenderer = GetComponent<LineRenderer>();
            }
            return _myLineRenderer;
        }
    }

    public float Radius = 5.0f;
    public int Count = 40;
    public bool GenerateOnEnable = true;

    private void OnValidate()
    {
        // At least three points, enforced when the component is edited in the Inspector.
        if (Count < 3)
        {
            Count = 3;
        }
    }

    private void OnDrawGizmos()
    {
        GizmoUtilities.DrawCircle(transform.position, Radius, Color.red, 360.0f / Count, 0);
    }

    private void OnEnable()
    {
        if (GenerateOnEnable)
        {
            CreateCircle();
        }
    }

    [ContextMenu("Create Circle")]
    public void CreateCircle()
    {
        MyLineRenderer.numPositions = Count;

        for (int i = 0; i < Count; i++)
        {
            // Dividing by Count - 1 puts the last point at 360 degrees, on top of the first,
            // closing the loop: Count 5 gives 0, 90, 180, 270 and 360 degrees.
            float angle = 360.0f * i / (Count - 1);
            angle = angle * Mathf.Deg2Rad;

            Vector3 pos = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * Radius;

            MyLineRenderer.SetPosition(i, pos);
        }

    }
}
