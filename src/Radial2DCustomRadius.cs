/*
 * Moves the object around its parent each frame along a circle whose radius varies by a sine or an
 * animation curve. OnEnable stores the offset from the parent, Update places the object at parent
 * plus offset plus GetPointForTime(Time.time), and the selected gizmo traces one revolution from
 * that origin. The object needs a parent, as the parent transform is used without a check.
 */
using UnityEngine;

public class Radial2DCustomRadius : MonoBehaviour, IDrawGizmoControl
{
    public Radial2DCustomRadiusType RadiusType;
    public float CirclesPerSecond = 1.0f;
    public Vector4 Rad_scale = new Vector4(1, 1, 0, 0);

    public float TimedAngleOffsetSpeed = 0.0f;
    public float RadiusBase = 2.0f;
    public float RadiusScale = 1.0f;
    public float RepeatCount = 1.0f;
    public AnimationCurve RadiusCurve;
    public float AngleOffsetDegrees = 90.0f;

    public Vector3 InitialPosition;
    public bool ResampleInitialPosition;
    public Transform TargetTransformForInitialPosition;
    private Transform _parentTransform;
    private Transform _myTransform;
    public float InitialDegreeOffset;

    [Header("Gizmos")]
    public int Points = 100;
    public Color GizmoColor = Color.green;

    void OnEnable()
    {
        if (_myTransform == null)
            _myTransform = this.transform;

        // Captured only on the first enable, so re-enabling keeps the original offset.
        if (_parentTransform == null)
        {
            _parentTransform = this.transform.parent;
            InitialPosition = _myTransform.position - _parentTransform.position;
        }
    }

    void Update()
    {
        // With resampling on, the target's position, relative to the parent, replaces InitialPosition every frame.
        if (ResampleInitialPosition && TargetTransformForInitialPosition)
        {
            InitialPosition = TargetTransformForInitialPosition.position - _parentTransform.position;
        }

        _myTransform.position = _parentTransform.position + InitialPosition + GetPointForTime(Time.time);
    }

    Vector3 GetPointForTime(float time)
    {
        // Curve mode samples the 0..1 range RepeatCount times per revolution; AngleOffsetDegrees
        // is added to that 0..1 input, so the default 90 shifts nothing.
        float localRadius = 1.0f;
        // Sine mode swings the radius between RadiusBase minus and plus RadiusScale; the target's
        // z rotation and TimedAngleOffsetSpeed shift this phase but not the orbit angle.
        if (RadiusType == Radial2DCustomRadiusType.Sine)
            localRadius = RadiusBase + RadiusScale * Mathf.Sin(
                (AngleOffsetDegrees +
                (TargetTransformForInitialPosition != null ?
                    TargetTransformForInitialPosition.rotation.eulerAngles.z : 0.0f) +
                time * TimedAngleOffsetSpeed +
                time * 360.0f * CirclesPerSecond) * Mathf.Deg2Rad * RepeatCount);
        else
            localRadius = RadiusBase + RadiusScale * RadiusCurve.Evaluate(Mathf.Repeat(time * CirclesPerSecond * RepeatCount + AngleOffsetDegrees, 1.0f));

        // The orbit angle starts at InitialDegreeOffset and advances 360 times CirclesPerSecond
        // degrees per second.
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
        // The clamp writes back to the field and keeps 1 / CirclesPerSecond finite; at 0.5 the
        // trace spans 2 seconds, with 100 points 0.02 seconds apart.
        if (CirclesPerSecond < 0.001f)
            CirclesPerSecond = 0.001f;

        float precalcTime = 1 / CirclesPerSecond;
        Vector3 lastPoint = GetPointForTime(0.0f);
        Gizmos.color = GizmoColor;

        Vector3 position = Application.isPlaying == true ?
            _parentTransform.position + InitialPosition :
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
        return false;
    }
}
