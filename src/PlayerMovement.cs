/*
 * Stops the player's rigidbody from moving further past the restriction rectangle by zeroing each
 * velocity component that points outward beyond an edge. The check runs every physics step and
 * before each camera calculation.
 */
using UnityEngine;

public class PlayerMovement : EntityMovement {
    public bool ShouldClamp = true;

    /// <summary>
    /// Set on application quit, so OnStop leaves CameraManager alone during shutdown.
    /// </summary>
    bool _isQuitDisable;

    public override void OnStart() {
        base.OnStart();
        Debug.LogWarning( "Duplicate listener will occur here!", this );
        CameraManager.Instance.OnBeforeCameraCalculation.AddListener( OnCameraUpdate );
    }

    void OnApplicationQuit() {
        _isQuitDisable = true;
    }

    public override void OnStop() {
        base.OnStop();

        if ( !_isQuitDisable && CameraManager.Instance != null ) {
            CameraManager.Instance.OnBeforeCameraCalculation.RemoveListener( OnCameraUpdate );
        }

    }

    /// <summary>
    /// Replaces the base stop with only clearing the velocity.
    /// </summary>
    public override void Stop() {
        Rigidbody.velocity = Vector2.zero;
    }

    protected override void FixedUpdate() {
        base.FixedUpdate();
        OnCameraUpdate();
    }

    /// <summary>
    /// Example: with yMax 5, a body at y 5.2 with velocity y 1 gets velocity y 0, while one with
    /// velocity y -1 is left alone so it can return inside. The rigidbody and _lastFrameVelocity
    /// are only written when a component was zeroed.
    /// </summary>
    protected void OnCameraUpdate() {
        if ( !ShouldClamp ) {
            return;
        }

        Rect movementRect = PlayerMovementRestrictionManager.Instance.RestrictionRect;
        Vector2 position = _rigidbody.position;
        Vector2 velocity = _rigidbody.velocity;
        bool shouldApply = false;

        if ( position.y > movementRect.yMax && velocity.y > 0 ) {
            shouldApply = true;
            velocity.y = 0;
            position.y = movementRect.yMax;
        } else if ( position.y < movementRect.yMin && velocity.y < 0 ) {
            shouldApply = true;
            velocity.y = 0;
            position.y = movementRect.yMin;
        }

        if ( position.x > movementRect.xMax && velocity.x > 0 ) {
            shouldApply = true;
            position.x = movementRect.xMax;
            velocity.x = 0;
        } else if ( position.x < movementRect.xMin && velocity.x < 0 ) {
            shouldApply = true;
            position.x = movementRect.xMin;
            velocity.x = 0;
        }


        if ( shouldApply ) {
            Rigidbody.velocity = _lastFrameVelocity = velocity;
        }
    }
}
