/*
 * Moves a Rigidbody2D around its parent along a circle whose radius varies by a sine or an
 * animation curve. OnEnable records the body's offset from the parent once. Each FixedUpdate then
 * targets the parent position plus that offset plus GetPointForTime(Time.fixedTime), and the
 * selected gizmo traces one revolution from the same origin. A parent is required.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Radial2DCustomRadiusPhysics : MonoBehaviour, IDrawGizmoControl
{
    public Radial2DCustomRadiusType RadiusType;
    public float CirclesPerSecond = 1.0f;
    public Vector4 Rad_scale = new Vector4(1, 1, 0, 0);

    public float RadiusBase = 2.0f;
    public float RadiusScale = 1.0f;
    public float RepeatCount = 1.0f;
    public AnimationCurve RadiusCurve;
    public float AngleOffsetDegrees = 90.0f;
    public float TimedAngleOffsetSpeed = 1.0f;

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

    private Vector3 _initialPosition;
    private Transform _parentTransform;
    public float InitialDegreeOffset;

    [Header("Gizmos")]
    public int Points = 100;
    public Color GizmoColor = Color.green;

    void OnEnable()
    {
        if (_parentTransform == null)
        {
            _parentTransform = this.transform.parent;
            // Taken from the body's 2D position, so the stored offset has zero z.
            _initialPosition = (Vector3)(MyRigidbody.position - (Vector2)_parentTransform.position);
        }
    }

    void FixedUpdate()
    {
        // MovePosition carries the body there during the physics step instead of teleporting it; z
        // is dropped when the sum converts to Vector2.
        MyRigidbody.MovePosition(_parentTransform.position + _initialPosition + GetPointForTime(Time.fixedTime));
    }

    Vector3 GetPointForTime(float time)
    {
        float localRadius = 1.0f;
        // The radius swings between RadiusBase minus and plus RadiusScale, about RepeatCount times
        // per revolution, while TimedAngleOffsetSpeed drifts the phase by that many degrees per
        // second.
        if (RadiusType == Radial2DCustomRadiusType.Sine)
            localRadius = RadiusBase + RadiusScale * Mathf.Sin((AngleOffsetDegrees + time * TimedAngleOffsetSpeed + time * 360.0f * CirclesPerSecond) * Mathf.Deg2Rad * RepeatCount);
        else
            localRadius = RadiusBase + RadiusScale * RadiusCurve.Evaluate(Mathf.Repeat(time * CirclesPerSecond * RepeatCount + AngleOffsetDegrees, 1.0f));

        return (Vector2Extension.AngleDegreesToNormalizedVector3(time * 360.0f * CirclesPerSecond + InitialDegreeOffset) * localRadius);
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
        // Written back to the field, this keeps the trace length of 1 / CirclesPerSecond seconds
        // finite.
        if (CirclesPerSecond < 0.001f)
            CirclesPerSecond = 0.001f;

        float precalcTime = 1 / CirclesPerSecond;
        Vector3 lastPoint = GetPointForTime(0);
        Gizmos.color = GizmoColor;

        Vector3 position = Application.isPlaying == true ?
            _parentTransform.position + _initialPosition :
            transform.position;

        for (int i = 1; i <= Points; i++)
        {
            Vector3 newPoint = GetPointForTime(precalcTime * i / Points);
            Gizmos.DrawLine(position + lastPoint, position + newPoint);

            lastPoint = newPoint;
        }
    }

    public bool CanDrawGizmos()
    {
        // Returning false leaves OnDrawGizmos idle, so only a selected object shows its path.
        return false;
    }


}
