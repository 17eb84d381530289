/*
 * Moves a Rigidbody2D in a circle around RotationCenter at RotationSpeed degrees per second. It
 * can also turn the body by the same amount, so the body's facing stays fixed relative to the
 * centre. The radius and starting angle are taken from the body's position in Awake. Gizmos draw
 * the orbit circle either always or only when the object is selected.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Rigidbody2DRotator : MonoBehaviour
{
    [Tooltip("If left blank it will use the objects transform.")]
    public Transform RotationCenter;

    public bool ShouldRotate = true;
    public bool KeepRelativeRotation = true;
    public float RotationSpeed = 25f;

    public bool ShowGizmosPermanent = false;

    private Rigidbody2D _rigidbody2D;
    private float _radius;
    private float _angleDeg;

    private void Awake()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();

        if(_rigidbody2D == null)
        {
            Debug.LogError("No Rigidbody2D on object " + gameObject.name, gameObject);
            enabled = false;
            return;
        }

        if(RotationCenter == null)
        {
            // Left blank, the centre is the object's own transform. The body then usually sits at
            // the centre, the radius is zero, and the body only spins in place.
            RotationCenter = transform;
        }

        _radius = Vector2.Distance(RotationCenter.position, _rigidbody2D.position);
        Vector2 relativePos = _rigidbody2D.position - (Vector2)RotationCenter.position;
        _angleDeg = Mathf.Atan2(relativePos.y, relativePos.x) * Mathf.Rad2Deg;
    }

    private void FixedUpdate()
    {
        if(ShouldRotate)
        {
            // At 25 degrees per second and a 0.02 s step, the angle grows by 0.5 degrees per
            // physics step. A negative speed orbits clockwise.
            _angleDeg += RotationSpeed * Time.fixedDeltaTime;

            float currentAngle = _angleDeg * Mathf.Deg2Rad;
            Vector2 newPosition = new Vector2(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle)) * _radius;

            _rigidbody2D.MovePosition(RotationCenter.position + (Vector3)newPosition);

            if(KeepRelativeRotation)
            {
                _rigidbody2D.MoveRotation(_rigidbody2D.rotation + RotationSpeed * Time.fixedDeltaTime);
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        if(!ShowGizmosPermanent)
            DrawGizmos();
    }

    private void OnDrawGizmos()
    {
        if(ShowGizmosPermanent)
            DrawGizmos();
    }

    private void DrawGizmos()
    {
        if (!ShouldRotate)
            return;

        if(_rigidbody2D == null)
        {
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }

        if (RotationCenter == null)
        {
            RotationCenter = transform;
        }

        if (_rigidbody2D != null)
        {
            // The radius is recomputed from the current positions each time gizmos are drawn.
            _radius = Vector2.Distance(RotationCenter.position, _rigidbody2D.position);
        }

        GizmoUtilities.DrawCircle(RotationCenter.position, _radius, Color.cyan);
    }
}
