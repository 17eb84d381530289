/*
 * Teleport action that moves the owner's rigidbody along this transform's right, jumping past the
 * first obstacle when there is room behind it. A circle cast finds blockers, and with none the
 * owner moves the full CastDistance. With a blocker, a probe point beyond the obstacle casts back
 * to find its far side. The owner lands one diameter past that point if the spot is free, and
 * otherwise stops just in front of the obstacle.
 */
using UnityEngine;

public class ActiveAbilityActionTeleport : ActiveAbilityAction
{
    public bool RotateAfterTeleport = false;
    
    [Header("Cast Radius - Set So All PlayerShip Colliders Fit Inside!")]
    public float CastRadius = 3f;
    public float CastDistance = 10f;

    private void OnDrawGizmosSelected()
    {
        GizmoUtilities.DrawCircleCastAll(this.transform,CastRadius,CastDistance);
    }

    public override void Apply(AbstractActiveAbility ability)
    {
        // Only layers that this object's layer collides with are cast against.
        var mask = (LayerMask)Physics2D.GetLayerCollisionMask(gameObject.layer);
        var origin = (Vector2)transform.position;
        var direction = (Vector2)transform.right;

        // Triggers are excluded from every query here, and the global setting is restored only at
        // the end, so any return added before that line would leave it changed.
        var queriesHitTriggers = Physics2D.queriesHitTriggers;
        Physics2D.queriesHitTriggers = false;
        
        var blockingHits = Physics2D.CircleCastAll(origin, CastRadius, direction, CastDistance , mask);
        
        if (blockingHits.Length>0)
        {
            bool teleported = false;
            //get front of backmost hit movement vector
            var backmostFirstHit = blockingHits[0];
            var bounds = backmostFirstHit.collider.bounds;
            var hitMaxSize = bounds.size.x>bounds.size.y?bounds.size.x:bounds.size.y;
            
            //get backwards of the backmost hit in the direction
            var rayRightOriginBackmostHit = backmostFirstHit.point+direction*(hitMaxSize+CastRadius*2f);
            Debug.DrawLine(rayRightOriginBackmostHit,rayRightOriginBackmostHit+Vector2.right*5f,Color.red,2f);
            var hitDistanceToOriginal = (rayRightOriginBackmostHit-backmostFirstHit.point).magnitude;
            var backDirection = -direction;
            // Casting back from the probe over the same distance toward the hit finds where the
            // circle touches the obstacle from behind.
            var backCasts = Physics2D.CircleCastAll(rayRightOriginBackmostHit, CastRadius,backDirection, hitDistanceToOriginal , mask);
            //find the hit that is the backmost hit again
            RaycastHit2D backmostSecondHit = new RaycastHit2D();
            var foundSecondHit = false;
            // The last matching result in the returned array is the one used.
            for (int i = backCasts.Length-1; i >= 0 ; i--)
            {
                if (backCasts[i].collider==backmostFirstHit.collider)
                {
                    foundSecondHit = true;
                    backmostSecondHit = backCasts[i];
                    break;
                }
            }

            if (!foundSecondHit)
            {
                Debug.LogError("Back object not found",gameObject);
            }
            else
            {
                //check if theres another hit in that new offset position, if none then move to that position
                var finalPosition = backmostSecondHit.point + direction*CastRadius*2f;
                
                Debug.DrawLine(finalPosition,finalPosition+Vector2.right*5f,Color.green,2f);
                
                var finalOverlap = Physics2D.OverlapCircle(finalPosition,CastRadius,mask);
                
                // Any collider overlapping the landing circle cancels the jump and leads to the
                // fallback below.
                if (!finalOverlap)
                {
                    teleported = true;
                    var move = ability.OwnerInterface.EntityMovement;
                    move.Rigidbody.position = finalPosition;
                    if (RotateAfterTeleport)
                    {
                        var rot = move.Rigidbody.rotation;
                        // Adding 180 degrees turns the owner to face back the way it came.
                        move.Rigidbody.rotation = rot + 180f;
                    }
                }
            }

            if (!teleported)
            {
                // The fallback places the owner one radius short of the first hit point.
                ability.OwnerInterface.EntityMovement.Rigidbody.position = blockingHits[0].point-(Vector2)transform.right*CastRadius;
            }

        }
        else
        {
            ability.OwnerInterface.EntityMovement.Rigidbody.position +=(Vector2)transform.right*CastDistance;
        }

        Physics2D.queriesHitTriggers = queriesHitTriggers;
    }

    public override void Disable(AbstractActiveAbility ability)
    {
        
    }
}
