/*
 * Turns the transform each LateUpdate to face its movement since the previous frame, measured in
 * the xy plane.
 */
using UnityEngine;

public class Rotate2DDirection : MonoBehaviour
{
    public Transform MyTransform;
    private Vector2 _lastPosition;

    // Use this for initialization
    void Start()
    {
        if (MyTransform == null)
            MyTransform = transform;
        _lastPosition = MyTransform.position;

        MyTransform.rotation = Quaternion.identity;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        Vector2 nextPosition = MyTransform.position;
        Vector2 difference = nextPosition - _lastPosition;

        // Without movement the last heading is kept instead of taking an angle from a zero vector.
        if (difference.sqrMagnitude > 0)
        {
            float angle = difference.ToAngleDegrees();
            MyTransform.rotation = Quaternion.Euler(0, 0, angle);
        }
        _lastPosition = nextPosition;
    }
}
