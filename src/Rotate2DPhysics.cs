/*
 * Turns a Rigidbody2D about z at RotationSpeed degrees per second in FixedUpdate, either by
 * MoveRotation or by setting rotation directly, optionally only while visible.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Rotate2DPhysics : MonoBehaviour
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
    public float RotationSpeed = 1f;

    public bool IsUsingScaledDeltaTime = true;
    public bool UseOnBecameVisible;
    public bool ForceRotationSet;
    private bool _shouldUpdate;

    void FixedUpdate()
    {
        if (!UseOnBecameVisible || _shouldUpdate)
        {
            // Starting from the current rotation means a near-zero time scale leaves the angle
            // unchanged; inside FixedUpdate Time.deltaTime is the fixed step, so speed 90 at 0.02
            // adds 1.8 degrees.
            float target = MyRigidbody.rotation;
            if (IsUsingScaledDeltaTime)
            {
                if (Time.timeScale > 0.01f)
                    target = MyRigidbody.rotation + RotationSpeed * Time.deltaTime;
            }
            else
                target = MyRigidbody.rotation + RotationSpeed * Time.unscaledDeltaTime;

            // Setting rotation jumps at once, while MoveRotation applies the change during the
            // next physics step.
            if (ForceRotationSet)
                MyRigidbody.rotation = target;
            else
                MyRigidbody.MoveRotation(target);
        }
    }

    void OnBecameVisible()
    {
        if (UseOnBecameVisible)
            _shouldUpdate = true;
    }

    void OnBecameInvisible()
    {
        if (UseOnBecameVisible)
            _shouldUpdate = false;
    }
}
