/*
 * Spins the transform about its z axis at RotationSpeed degrees per second, optionally only while
 * its renderer is visible to a camera.
 */
using UnityEngine;

public class Rotate2D : MonoBehaviour
{
    public float RotationSpeed = 1f;
    public bool UseRandomRotationSpeed;
    public Vector2 RandomRotationSpeed = Vector2.zero;

    public bool IsUsingScaledDeltaTime = true;
    public bool UseOnBecameVisible;
    private bool _shouldUpdate;

    private Transform _myTransform;

    void Start()
    {
        _myTransform = transform;

        if (UseRandomRotationSpeed)
        {
            // Drawn once at Start, so the random speed stays fixed for the object's life.
            RotationSpeed = RandomRotationSpeed.RandomSignedAmount();
        }
    }

    void Update()
    {
        // With UseOnBecameVisible set, _shouldUpdate starts false, so nothing turns until the
        // first OnBecameVisible.
        if (!UseOnBecameVisible || _shouldUpdate)
        {
            if (IsUsingScaledDeltaTime)
            {
                // A near-zero time scale skips the step entirely, while unscaled mode keeps
                // turning when the game is paused.
                if (Time.timeScale > 0.01f)
                    _myTransform.rotation =
                        _myTransform.rotation * Quaternion.Euler(0, 0, RotationSpeed * Time.deltaTime);
            }
            else
                _myTransform.rotation =
                   _myTransform.rotation * Quaternion.Euler(0, 0, RotationSpeed * Time.unscaledDeltaTime);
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
