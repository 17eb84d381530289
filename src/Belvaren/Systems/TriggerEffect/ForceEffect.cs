/*
 * Pushes a physics body away from this object, or pushes this object away from the body. The force
 * is shaped by an AnimationCurve over distance. Trigger picks the target: GlobalTargetMovement if
 * set, else the triggering object. GetForceAtPoint computes the force from the target's position.
 * The result goes to this object's own IPhysicsAffected or to the one in the target's parents.
 * With ForceApplianceVector set, the force follows that local direction instead of the line
 * between the two objects.
 */
using UnityEngine;
using System;
using Belvaren.Systems.TriggerEffect;

namespace Belvaren.Systems.TriggerEffect
{
    public class ForceEffect : AbstractEffect
    {
        public MovementBase GlobalTargetMovement;

        public ForceMode2D ForceMode;

        [Tooltip("Default force targets the target not self")]
        public bool ExertOnSelf;

        /// <summary>
        /// Peak force, multiplied by the curve value.
        /// </summary>
        public float ForceAmountBase; 
        public AnimationCurve ForceDependingOnDistance;

        /// <summary>
        /// Should be set to trigger size
        /// </summary>
        [Header("Should be set to trigger size")]
        public float BaseDistance;

        [HideInInspector]
        public bool Triggered;

        [HideInInspector]
        public Transform CachedTarget;
        private Transform _myTransform;
        public Transform MyTransform
        {
            get
            {
                if (_myTransform == null)
                {
                    _myTransform = transform;
                }

                return _myTransform;
            }
        }

        /// <summary>
        /// Cached once from this object; it receives the force when ExertOnSelf is set.
        /// </summary>
        private IPhysicsAffected _movement;

        /// <summary>
        /// Kept at unit length by OnValidate. It is in local space, so the object's rotation and
        /// scale change its world direction.
        /// </summary>
        [Header("If zero force will be radial")]
        public Vector2 ForceApplianceVector = Vector2.zero;

        [Header("Gizmo Variables")]
        public float MinDistance = 0.5f;

        private void OnDrawGizmosSelected()
        {
            if(ForceApplianceVector != Vector2.zero)
            {
                var directional = transform.TransformVector(ForceApplianceVector);
                // The arrow ends at the object's position and points along the force direction.
                GizmoUtilities.DrawArrow(transform.position - directional, directional, Color.red, 2, 0.2f, 30);
            }
            else
            {
                // Radial mode draws the ring between MinDistance and BaseDistance.
                GizmoUtilities.DrawArcFill(transform.position, 0, 360, Color.white, MinDistance, BaseDistance);
            }
        }

        private void OnValidate()
        {
            // Normalizes only in the editor; a value set from code at runtime is not normalized
            // here.
            ForceApplianceVector.Normalize();
        }

        protected override void OnSpawnEnable()
        {
            base.OnSpawnEnable();

            // Cleared on each spawn, so a global target must be assigned after spawning.
            GlobalTargetMovement = null;

            if (_movement == null)
            {
                _movement = GetComponent<IPhysicsAffected>();
            }
        }

        protected override void OnDespawnDisable()
        {
            base.OnDespawnDisable();

            CachedTarget = null;
        }

        private Vector2 GetForceAtPoint(Vector2 point)
        {
            // Points from this object to the target.
            Vector2 directional = point - (Vector2)MyTransform.position;

            if (ForceApplianceVector != Vector2.zero)
            {
                var directionalLocal = MyTransform.TransformVector(ForceApplianceVector);
                // Keeps the distance but replaces the direction with the world-space vector.
                // TransformVector includes scale, so a scaled object also stretches the distance.
                directional = directionalLocal * directional.magnitude;
            }

            float distance = directional.magnitude;
            directional.Normalize();

            Vector2 force;

            if(ForceApplianceVector != Vector2.zero)
            {
                // Directional mode halves the curve input, and BaseDistance must be nonzero
                // because it divides the distance. Example: vector (1,0) on an unscaled object, a
                // target 5 units away and BaseDistance 10. The direction becomes (5,0), the
                // distance is 5, and the curve is read at 0.25.
                force = -directional * ForceAmountBase * ForceDependingOnDistance.Evaluate(distance / BaseDistance / 2);
            }
            else
            {
                // Example: this object at the origin, the target at (3,4) and BaseDistance 10. The
                // direction is (0.6,0.8) and the curve is read at 0.5. With ForceAmountBase 2 and
                // a curve value of 1, the force is (-1.2,-1.6) before any sign flip.
                force = -directional * ForceAmountBase * ForceDependingOnDistance.Evaluate(distance / BaseDistance);
            }

            if (!ExertOnSelf)
            {
                // After the flip, the force on the target points away from this object. Without
                // the flip it points from the target toward this object; applied to this object,
                // that pushes it away from the target.
                force = -force;
            }

            return force;
        }

		public override void Trigger (GameObject otherGameObject)
		{
            IPhysicsAffected impactedTarget = null;

            // When GlobalTargetMovement is set, CachedTarget and impactedTarget are taken from it
            // instead of the triggering object.
            if (GlobalTargetMovement == null)
            {
                CachedTarget = otherGameObject.transform;

                impactedTarget = otherGameObject.GetComponentInParent<IPhysicsAffected>();
            }
            else
            {
                CachedTarget = GlobalTargetMovement.transform;

                impactedTarget = GlobalTargetMovement.GetComponentInParent<IPhysicsAffected>();
            }

            // The target's position sets the distance even when the force goes to this object.
            var force = GetForceAtPoint(CachedTarget.position);

            if (ExertOnSelf)
            {
                if (_movement != null)
                {
                    _movement.AddUnrestrictedForce(force, ForceMode);
                }
                else
                {
                    // A missing IPhysicsAffected on this object is logged; the target path skips a
                    // missing component without logging.
                    Debug.LogError("MovementBase not found", otherGameObject);
                }
            }
            else if(impactedTarget != null)
            {
                impactedTarget.AddUnrestrictedForce(force, ForceMode);
            }
		}
    }
}
