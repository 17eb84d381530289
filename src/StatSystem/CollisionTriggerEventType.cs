/*
 * A collision trigger that applies its runtime cooldown buff when the entity's collision manager
 * reports a collision that passes a layer filter and, optionally, a trigger filter. Setup must run
 * before Unsetup, which reuses the entity stored by Setup to remove the listener. Clone copies
 * only the configuration, so each runtime buff sets up its own copy.
 */
using UnityEngine;

namespace StatSystem
{
    [CreateAssetMenu(menuName = "Data/Triggers/Collision", fileName = "CollisionTrigger")]
    public class CollisionTriggerEventType : TriggerEventTypeAbstract
    {
        public LayerMask LayerMask;
        public bool AllowTriggers;

        private StatEntity _myEntity;
        private RuntimeTriggeredCooldownBuff _myBuff;

        public override void Setup(RuntimeTriggeredCooldownBuff buff, EntityInterface Entity)
        {
            _myEntity = Entity.DestroyableStatEntity;
            _myBuff = buff;

            var playerCollision = _myEntity.GetComponent<EntityCollisionManager>();

            if (playerCollision == null)
            {
                Debug.LogError($"Trying to get PlayerCollisionManager from entity that does not have one.");
                return;
            }

            playerCollision.OnCollisionEnterEvent.AddListener(OnCollided);
        }

        public override void Unsetup(RuntimeTriggeredCooldownBuff buff)
        {
            var playerCollision = _myEntity.GetComponent<EntityCollisionManager>();

            if (playerCollision == null)
            {
                Debug.LogError($"Trying to get PlayerCollisionManager from entity that does not have one.");
                return;
            }

            playerCollision.OnCollisionEnterEvent.RemoveListener(OnCollided);
        }

        private void OnCollided(Collision2D collision)
        {
            // Checks the bit for the other object's layer. An object on layer 8 needs bit 1 << 8,
            // which is 256, set in the mask, or the collision is ignored.
            if ((LayerMask.value & (1 << collision.gameObject.layer)) == 0)
                return;

            // Collisions with trigger colliders count only when AllowTriggers is set.
            if (!AllowTriggers && collision.collider != null && collision.collider.isTrigger)
                return;

            Apply();
        }

        public override void Apply()
        {
            _myBuff.ApplyFromEvent();
        }

        public override TriggerEventTypeAbstract Clone()
        {
            var temp = CreateInstance<CollisionTriggerEventType>();

            temp.LayerMask = LayerMask;
            temp.AllowTriggers = AllowTriggers;

            return temp;
        }
    }
}
