/*
 * Drives one bullet triangle. ActivateAtPosition glides its Rigidbody2D to a target over a set
 * time, then turns on spin and the weapon trigger. ToggleState(false) stops the spin, releases the
 * trigger and cancels any glide still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletTriangleController : MonoBehaviour
{
    [Header("Movement Properties")]
    public bool ShouldRotate = false;
    public float Speed = 20f;

    public GameObject DamageWarningVFX;

    private Rigidbody2D _rigidbody2D;
    private EntityWeaponSystemManager _entityWeaponSystemManager;

    private void Awake()
    {
        _rigidbody2D = GetComponentInChildren<Rigidbody2D>();
        _entityWeaponSystemManager = GetComponent<EntityWeaponSystemManager>();
    }

    private void FixedUpdate()
    {
        if (ShouldRotate)
        {
            // Speed works as degrees per second here: at 20 degrees per second and a 0.02 s
            // physics step, the body turns 0.4 degrees per step.
            _rigidbody2D.MoveRotation(_rigidbody2D.rotation + Speed * Time.fixedDeltaTime);
        }
    }

    public void ToggleState(bool isActive)
    {
        ShouldRotate = isActive;

        if (isActive)
        {
            _entityWeaponSystemManager.PressTrigger();
        }
        else
        {
            _entityWeaponSystemManager.ReleaseTrigger();
            // Cancels a pending glide, so a triangle switched off mid-move does not turn itself
            // back on when ActivateAtPositionCoroutine ends.
            StopAllCoroutines();
        }
    }

    private IEnumerator ActivateAtPositionCoroutine(Vector3 newPosition, float time)
    {
        Vector3 origin = _rigidbody2D.position;
        float stopwatch = 0f;

        while(stopwatch < time)
        {
            stopwatch += Time.deltaTime;
            // Vector3.Lerp clamps its factor to 1, so a last frame that passes time still lands on
            // newPosition. A time of zero skips the loop entirely.
            _rigidbody2D.MovePosition(Vector3.Lerp(origin, newPosition, stopwatch / time));
            yield return null;
        }

        _rigidbody2D.MovePosition(newPosition);
        ToggleState(true);
    }

    public void ActivateAtPosition(Vector3 newPosition, float travelTime)
    {
        StartCoroutine(ActivateAtPositionCoroutine(newPosition, travelTime));
    }

    public void ActivateDamageWarningVFX() => DamageWarningVFX.SetActive(true);

    public void DeactivateDamageWarningVFX() => DamageWarningVFX.SetActive(false);
}
