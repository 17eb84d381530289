/*
 * Moves a body in a straight line along its facing. On enable it gets a start speed; each physics
 * step may add forward force shaped by a curve over time, and the base class integrates and clamps
 * the velocity. Kinematic use goes through ManualMove, which advances by the last frame velocity
 * and can add a sideways offset driven by distance travelled. A trigger contact can reflect that
 * velocity to make the body bounce.
 */
using UnityEngine;

public class Movement2DStraight : MovementBase
{
    //Configured for each Type
    public float StartSpeed;
    public float MeasuredTime;
    public float BaseAcceleration;
    public AnimationCurve AccelerationOverTime;

    [Header("Kinematic only")]
    public bool WillBounce;

    public float TranslationPositionScale;
    public float OffsetPositionByTranslationAmplitude;
    public AnimationCurve OffsetPositionByTranslationCurve;

    private float _traveledDistance;
    private float _currentOffset;
    private Vector2 _lastFramePosition;

    [Header("Straight")]
    public bool AlwaysFaceForward = true;
    public Vector2 StartSpeedRange = Vector2.zero;

    protected override void OnEnable()
    {
        base.OnEnable();

        _lastFramePosition = Transform.position;
        _currentOffset = 0;
        _traveledDistance = 0;
        // -1 marks that the acceleration timer has not started; FixedUpdate sets it on its first
        // step after enabling.
        startTime = -1;
        Rigidbody.velocity = Transform.right * (StartSpeed + StartSpeedRange.Random()) * MaxInternalSpeedScale;
    }

    public void ModifyVelocity(float factor)
    {
        // The scale is replaced, not multiplied, while MaxSpeed and the current velocity are
        // multiplied. Calling with 0.5 twice therefore leaves the scale at 0.5 but MaxSpeed at a
        // quarter.
        MaxInternalSpeedScale = factor;
        MaxSpeed *= factor;
        Rigidbody.velocity = Rigidbody.velocity * factor;
    }

    private float startTime = -1;

    protected override void FixedUpdate()
    {
        if(BaseAcceleration != 0)
        {
            if (MeasuredTime <= 0)
            {
                // With no MeasuredTime the forward force is constant; AddForce divides it by mass.
                AddForce(Transform.right * BaseAcceleration, ForceMode2D.Force);
            }
            else
            {
                if (startTime < 0f)
                {
                    startTime = Time.time;
                }
                float difference = Time.time - startTime;
                // Example: with MeasuredTime 2 and 1 s since the start, AccelerationOverTime is
                // sampled at 0.5.
                AddForce(Transform.right * BaseAcceleration * AccelerationOverTime.Evaluate(difference / MeasuredTime), ForceMode2D.Force);
            }
        }

        base.FixedUpdate();

        if (AlwaysFaceForward)
        {
            // Faces the velocity computed in the base step just above.
            Rigidbody.MoveRotation(Mathf.Atan2(_lastFrameVelocity.y, _lastFrameVelocity.x) * Mathf.Rad2Deg);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (!collider.isTrigger && WillBounce)
        {
            //Check Bounce
            LayerMask TestMask = Physics2D.GetLayerCollisionMask(gameObject.layer);

            // Casts one second of travel along the last frame velocity, against the layers this
            // object collides with. The first non-trigger hit that is not this object reflects
            // that velocity about the hit normal; only the velocity used by ManualMove changes.
            RaycastHit2D[] hits = Physics2D.RaycastAll(Rigidbody.position, _lastFrameVelocity, _lastFrameVelocity.magnitude, TestMask);
            for (int i = 0; i < hits.Length; i++)
            {
                if (!hits[i].collider.isTrigger && hits[i].collider.gameObject != gameObject)
                {
                    //Bounce
                    RaycastHit2D hit = hits[i];
                    _lastFrameVelocity = Vector2.Reflect(_lastFrameVelocity, hit.normal);
                    break;
                }
            }
        }
    }

    public override void ManualMove()
    {
        if (TranslationPositionScale != 0)
        {
            //Execute translation modifications
            _traveledDistance += Vector2.Dot((Vector2)transform.position - _lastFramePosition, transform.right);

            // Example: amplitude 2 and a curve value of 0.5 give an offset of 1. If the previous
            // offset was 0.4, the body shifts 0.6 along its up axis, plus its velocity step.
            float incomingOffset = OffsetPositionByTranslationAmplitude * OffsetPositionByTranslationCurve.Evaluate(_traveledDistance / TranslationPositionScale);
            float difference = incomingOffset - _currentOffset;
            Rigidbody.MovePosition(transform.position + transform.up * difference + (Vector3)(_lastFrameVelocity * Time.fixedDeltaTime));

            _currentOffset = incomingOffset;
        }
        else
        {
            Rigidbody.MovePosition((Vector2)transform.position + (_lastFrameVelocity * Time.fixedDeltaTime));
        }

        _lastFramePosition = transform.position;
    }
}
