/*
 * On each spawn-enable, waits one frame and then fires the trigger once for every 2D collider
 * overlapping a circle of Radius around this object. Mask can be narrowed to the layers this
 * object's layer collides with. An optional line-of-sight raycast skips colliders that sit behind
 * something else.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Belvaren.Systems.TriggerEffect
{
    public class OnOverlapCircle2DTrigger : AbstractTrigger, IDrawGizmoControl
    {
        public float Radius = 1;
        public LayerMask Mask = -1;
        public bool IntersectWithLayer = true;
        public LayerMask RaycastCheckMask = 0;

        void OnDrawGizmosSelected()
        {
            if (CanDrawGizmos())
            {
                GizmoUtilities.DrawCircle(transform.position, Radius, Color.red);
            }

        }

        protected override void OnSpawnEnable()
        {
            base.OnSpawnEnable();
            StartCoroutine(AfterFrameOverlap());
        }

        IEnumerator AfterFrameOverlap()
        {
            // Waits one frame after spawn, so both the position and the overlap are read after
            // that wait.
            yield return null;

            var myMask = Mask;
            var myPosition = transform.position;
            // Keeps only the layers that are in Mask and also in the 2D collision matrix row for
            // this object's layer.
            if (IntersectWithLayer) myMask = (LayerMask)((int)myMask & Physics2D.GetLayerCollisionMask(gameObject.layer));

            Collider2D[] cols = Physics2D.OverlapCircleAll(myPosition, Radius, myMask);
            var queryTrigger = Physics2D.queriesHitTriggers;
            // Trigger colliders are left out of the line-of-sight raycasts below. The previous
            // setting is restored after the loop.
            Physics2D.queriesHitTriggers = false;
            for (int i = 0; i < cols.Length; i++)
            {
                var go = cols[i].gameObject;

                if (RaycastCheckMask != 0)
                {
                    Vector3 direction = go.transform.position - myPosition;
                    float distance = direction.magnitude;

                    var ray = Physics2D.Raycast(myPosition, direction, distance, RaycastCheckMask);
                    // A target is skipped only when the ray first hits a different collider. A ray
                    // that hits nothing, or hits this target itself, lets it fire.
                    if (ray.collider != null)
                    {
                        if (ray.collider != cols[i])
                        {
                            continue;
                        }
                    }
                }
                Trigger(go);
            }

            Physics2D.queriesHitTriggers = queryTrigger;

        }

        /// <summary>
        /// Returning false keeps OnDrawGizmosSelected from drawing the radius circle.
        /// </summary>
        public bool CanDrawGizmos()
        {
            return false;
        }
    }
}
