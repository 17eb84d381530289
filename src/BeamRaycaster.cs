/*
 * Measures how far a beam reaches each physics step and stretches a child transform to match.
 * FixedUpdate casts a circle along the transform's right axis, and the distance to a hit (or
 * MaximumLength when nothing is hit) goes through SetLength. SetLength raises OnLengthChanged and
 * rescales ChildScale only when the value actually changes.
 */
using UnityEngine;

public class BeamRaycaster : MonoBehaviour
{
    [Header("EditTime")]
    public Rigidbody2D MyRigidbody;
    public Transform MyTransform;
    public LayerMask CastLayerMask;

    [Header("Runtime")]
    public float Length;

    [Header("Temp")]
    public Transform ChildScale;

    [Header("Note: set to half of the trigger width")]
    public float CastRadius = 0.5f;
    public float MaximumLength = 10f;

    public Vector2 Position
    {
        get
        {
            return MyRigidbody.position;
        }
    }

    public FloatEvent OnLengthChanged = new FloatEvent();

    private float _oldLength = -1f;

    private void SetLength(float newLength)
    {
        // This is an exact float comparison, so steady hits at the same distance cause no event
        // and no rescale.
        if (newLength != Length)
        {
            _oldLength = Length;
            Length = newLength;
            OnLengthChanged.Invoke(Length);
            ApplyLengthChange();
        }
    }

    private void OnDrawGizmosSelected()
    {
        GizmoUtilities.DrawCircleCastAll(transform, CastRadius, Length);
    }

    public void ApplyLengthChange()
    {
        Vector3 newScale = ChildScale.localScale;
        newScale.x = Length;
        ChildScale.localScale = newScale;
    }

    private void FixedUpdate()
    {
        Raycast();
    }

    private void Raycast()
    {
        // Both global query flags are switched off for this one cast and restored right after, so
        // other Physics2D queries keep their own settings.
        bool start = Physics2D.queriesHitTriggers;
        Physics2D.queriesHitTriggers = false;

        bool start2 = Physics2D.queriesStartInColliders;
        Physics2D.queriesStartInColliders = false;

        var center = MyTransform.position;
        RaycastHit2D hit = Physics2D.CircleCast(center, CastRadius, MyTransform.right, MaximumLength > 0 ? MaximumLength : float.MaxValue, CastLayerMask);

        Physics2D.queriesHitTriggers = start;
        Physics2D.queriesStartInColliders = start2;

        if (hit.collider != null)
        {
            // Distance runs from the cast origin to the contact point, which can lie up to
            // CastRadius beyond the cast distance, so it is capped; e.g. 10.4 with MaximumLength
            // 10 gives 10.
            float magnitude = ((Vector2)center - hit.point).magnitude;
            if (magnitude > MaximumLength)
            {
                magnitude = MaximumLength;
            }
            SetLength(magnitude);
        }
        else
        {
            if (Length != MaximumLength)
            {
                SetLength(MaximumLength);
            }
        }
    }

}
