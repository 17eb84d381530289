/*
 * Fires the trigger each time this object has moved a target distance, adding up how far its
 * transform moves on each physics step. The target is TargetDistance plus a value from
 * TargetDistanceOffsetRange, with a floor of 0.01. It is chosen on enable and optionally again
 * after each fire. DistanceFactor can show progress toward the target from 0 to 1.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class TraveledDistanceTrigger : AbstractTrigger
    {
        public float TargetDistance = 1;
        public Vector2 TargetDistanceOffsetRange = Vector2.zero;

        private float _finalTargetDistance;
        private float _currentTraveledDistance;

        private Vector3 _lastFramePosition;

        private Transform _transform;


        [Header("Distance Factor")]
        public bool UseDistanceFactor = false;
        public float DistanceFactor = 0;
        public bool SubtractReachedDistanceOnComplete = false;
        public bool ResampleFinalTargetDistanceOnComplete = true;

        void OnEnable()
        {
            if (_transform == null) _transform = transform;

            _currentTraveledDistance = 0;
            _lastFramePosition = _transform.position;

            // A non-positive TargetDistance is logged and overwritten with 1 on the component
            // itself.
            if (TargetDistance <= 0)
            {
                Debug.LogError("Target Distance <= 0 on " + gameObject.name + ", setting to 1", gameObject);
                TargetDistance = 1;
            }

            _finalTargetDistance = TargetDistance + TargetDistanceOffsetRange.Random();

            if (_finalTargetDistance <= 0)
            {
                _finalTargetDistance = 0.01f;
            }

            // Reset to 0 on every enable, even when UseDistanceFactor is off.
            DistanceFactor = 0;
        }

        void FixedUpdate()
        {
            // This measures path length, not straight-line distance: moving 1 unit away and 1 back
            // adds 2.
            _currentTraveledDistance += (_transform.position - _lastFramePosition).magnitude;

            if (UseDistanceFactor)
            {
                DistanceFactor = Mathf.Min(_currentTraveledDistance / _finalTargetDistance, 1);
            }

            // Fires at most once per step, even if that step covered the target several times
            // over.
            if (_currentTraveledDistance >= _finalTargetDistance)
            {
                Trigger(gameObject);
                if (SubtractReachedDistanceOnComplete)
                {
                    // Carries the overshoot into the next run. Example: with a target of 1 and 1.3
                    // traveled, 0.3 remains and the factor becomes 0.3. Without this option the
                    // total restarts at 0.
                    _currentTraveledDistance -= _finalTargetDistance;

                    if (UseDistanceFactor)
                    {
                        DistanceFactor = Mathf.Min(_currentTraveledDistance / _finalTargetDistance, 1);
                    }
                }
                else
                {
                    _currentTraveledDistance = 0;

                    if (UseDistanceFactor)
                    {
                        DistanceFactor = 0;
                    }
                }

                if (ResampleFinalTargetDistanceOnComplete)
                {
                    _finalTargetDistance = TargetDistance + TargetDistanceOffsetRange.Random();

                    if (_finalTargetDistance <= 0)
                    {
                        _finalTargetDistance = 0.01f;
                    }
                }
            }

            // Updated after the check, so the next step measures only its own movement.
            _lastFramePosition = _transform.position;

        }
    }
}
