/*
 * Picks random z rotations within RotationRange, either on each Sample call or from a coroutine
 * that samples every TimeBetweenSamples seconds. In difference mode each pick steps away from
 * LastSample and wraps back into the range; otherwise it is uniform over the range. The result
 * goes to the world or local rotation of TransformToRotate, which Reset fills.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

///<summary>
///Rotates an object to a random rotation between two rotation values
///around the z-axis of the object.
///Can be timed, with a cooldown in between.
///Can force a distance between the previously set rotation and the new rotation.
///</summary>

public class Rotate2DRandom : MonoBehaviour
{
    public Transform TransformToRotate;
    public bool UseLocalRotation;

    public float LastSample;
    
    public bool UseTimedSample = true;
    public float TimeBetweenSamples = 0.5f;
    public Vector2 RotationRange = new Vector2(-180f, 180f);

    public bool ForceDiffRange = true;
    public float MinDiff = 30;
    public float MaxDiff = 180;

    private void OnDrawGizmosSelected()
    {
        if (UseLocalRotation)
            GizmoUtilities.DrawArcElypsis(transform.position, transform.eulerAngles.z + RotationRange.x, transform.eulerAngles.z + RotationRange.y, Color.red, 1f, 1f, 8f);
        else
            GizmoUtilities.DrawArcElypsis(transform.position, RotationRange.x, RotationRange.y, Color.red, 1f, 1f, 8f);
    }

    void Reset()
    {
        if (TransformToRotate == null)
        {
            TransformToRotate = this.transform;
        }
    }

    public void Sample()
    {
        float localAngle = 0.0f;
        if (ForceDiffRange == true)
        {
            // The step is a magnitude from MinDiff to MaxDiff times a uniform factor in -1..1, so
            // magnitude 100 with Random.value 0.75 gives +50.
            localAngle = LastSample +
                UnityEngine.Random.Range(MinDiff, MaxDiff) *
                    (Random.value - 0.5f) * 2.00f;
            
            // Overshoot re-enters from the opposite end: with a range of -180..180, 200 becomes
            // -160 and -200 becomes 160.
            if (localAngle > RotationRange.y)
            {
                localAngle = RotationRange.x + (localAngle - RotationRange.y);
            }
            else if (localAngle < RotationRange.x)
            {
                localAngle = RotationRange.y - (RotationRange.x - localAngle);
            }
        }
        else
        {
            localAngle = Random.Range(RotationRange.x, RotationRange.y);
        }

        LastSample = localAngle;
        if (UseLocalRotation)
            TransformToRotate.localRotation =  Quaternion.Euler(0, 0, localAngle);
        else
            TransformToRotate.rotation = Quaternion.Euler(0, 0, localAngle);
    }

    float ClampAngle(float angle, float from, float to)
    {
        if (angle > 180)
        {
            angle = 360 - angle;
        }
        angle = Mathf.Clamp(angle, from, to);
        if (angle < 0)
        {
            angle = 360 + angle;
        }
        return angle;
    }

    public void OnEnable()
    {
        if (UseTimedSample)
            StartTimedSample();
    }

    void StartTimedSample()
    {
        // Stopping by name first leaves a single loop running when OnEnable runs again while the
        // previous coroutine is still alive.
        this.StopCoroutine("TimedSample");
        this.StartCoroutine("TimedSample");
    }

    IEnumerator TimedSample()
    {
        // The wait is built once, so changes to TimeBetweenSamples apply only when the loop
        // restarts; it samples immediately, then after every interval of scaled time.
        WaitForSeconds wfs = new WaitForSeconds(TimeBetweenSamples);
        while (true)
        {
            Sample();
            yield return wfs;
        }
    }
}
