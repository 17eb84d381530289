/*
 * Drives a Rigidbody2D along a Lissajous figure around the position it had when enabled. Each
 * FixedUpdate evaluates LissajouseLibrary.Value3DCSC at the current real time and assigns the
 * body's position directly. The gizmo traces the first second of the same curve from the same
 * origin.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Lissajouse2DPhysics : MonoBehaviour, IDrawGizmoControl
{
    private Rigidbody2D _myRigidbody;
    public Rigidbody2D MyRigidbody
    {
        get
        {
            if (_myRigidbody == null)
            {
                _myRigidbody = this.GetComponent<Rigidbody2D>();
            }
            return _myRigidbody;
        }
    }

    public Vector3 Knots = new Vector3(2, 2, 0);
    public Vector3 Amplitudes = new Vector3(5, 5, 0);
    public Vector3 TimeScales = new Vector3(1, 1, 0);
    public Vector3 Offsets = Vector3.zero;

    private Vector3 _initialPosition;

    [Header("Gizmos")]
    public int Points = 100;
    public Color GizmoColor = Color.green;

    void OnEnable()
    {
        _initialPosition = MyRigidbody.position;
    }

    Vector3 GetPointForTime(float time)
    {
        // Time becomes degrees per axis, so knots 2 with time scale 1 make that axis's wave run
        // two cycles per second.
        return LissajouseLibrary.Value3DCSC(Knots, Amplitudes, 360 * time * TimeScales, Offsets);
    }

    void FixedUpdate()
    {
        // Sampling real time makes the figure's speed independent of Time.timeScale; a lower scale
        // only makes the samples sparser.
        MyRigidbody.position = _initialPosition + GetPointForTime(Time.realtimeSinceStartup);
    }

    void OnDrawGizmos()
    {
        if (CanDrawGizmos())
            DrawGizmos();
    }

    void OnDrawGizmosSelected()
    {
        DrawGizmos();
    }

    void DrawGizmos()
    {
        float precalcTime = 1;

        Vector3 lastPoint = GetPointForTime(0);
        Gizmos.color = GizmoColor;

        Vector3 position = Application.isPlaying == true ? _initialPosition : transform.position;

        for (int i = 1; i <= Points; i++)
        {
            Vector3 newPoint = GetPointForTime(precalcTime * i / Points);
            Gizmos.DrawLine(position + lastPoint, position + newPoint);

            lastPoint = newPoint;
        }
    }

    public bool CanDrawGizmos()
    {
        // Returning false keeps OnDrawGizmos idle, so the path shows only while the object is
        // selected.
        return false;
    }
}
