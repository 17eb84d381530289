/*
 * Turns the mouse's screen position into an aim vector relative to one player. The vector is zero
 * when the cursor sits too close to the player or over the player's own collider, each check being
 * optional.
 */
using StatSystem;
using UnityEngine;

namespace Belvaren.Data.GameplaySettings
{
    [CreateAssetMenu(menuName = "Settings/KeyboardAndMouseSettings", fileName = "KeyboardAndMouseSettings")]
    public class KeyboardAndMouseSettings : ScriptableObject
    {
        public bool UseMinimalMouseDistance;
        public float MinimalMouseDistance;

        public bool UseMouseIgnoreColliders;
        public LayerMask MouseIgnoreMask;

        public static Vector2 MouseWorldPosition
        {
            get
            {
                return CameraManager.Instance.GetMousePositionXY(Input.mousePosition);
            }
        }

        public Vector2 GetRelativeMouseVector(int playerId)
        {
            Vector2 mouseWorldPosition = MouseWorldPosition;

            PlayerInterface playerInterface = PlayerReferenceManager.Instance.GetPlayer(playerId).SessionData.Interface;

            Vector2 relativeMouseVector = mouseWorldPosition - (Vector2) playerInterface.Position;

            // Distances are compared squared to skip a square root: with MinimalMouseDistance 0.5,
            // a cursor 0.3 units away gives 0.09 < 0.25 and returns zero.
            if (UseMinimalMouseDistance && relativeMouseVector.sqrMagnitude < MinimalMouseDistance * MinimalMouseDistance)
            {
                return Vector2.zero;
            }

            if (UseMouseIgnoreColliders)
            {
                // A collider under the cursor in MouseIgnoreMask counts as hovering the player
                // only when its attached rigidbody is the player's own.
                Collider2D[] overlapping = Physics2D.OverlapPointAll(mouseWorldPosition, MouseIgnoreMask);
                for (int i = 0; i < overlapping.Length; i++)
                {
                    if (playerInterface.EntityMovement.Rigidbody == overlapping[i].attachedRigidbody)
                    {
                        return Vector2.zero;
                    }
                }
            }

            return relativeMouseVector;
        }
    }
}
