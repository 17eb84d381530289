/*
 * Ends a bullet or forces it to hit. A bullet reaches Trigger in two ways. One is OnBulletEnter,
 * when SelfTrigger is set. The other is the GameObject overload, which finds the AbstractBullet
 * among the parents of the triggering object or of EditTimeTarget. Bullets whose owner is in
 * IgnoredOwners pass untouched. For all others, OnTrigger fires after the bullet is handled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Belvaren.Systems.TriggerEffect
{
    public class EndBulletEffect : AbstractEffect, IBulletAffector
    {
        public GameObject EditTimeTarget;
        public bool DoExecuteHit;
        public HashSet<TargetInterface> IgnoredOwners = new HashSet<TargetInterface>();

        public bool SelfTrigger;

        [Header("Events")]
        public UnityEvent OnTrigger = new UnityEvent();

        private float _radius = -1;
        private Collider2D _collider;

        /// <summary>
        /// Caches this object's collider, which ForceHit receives as the surface that was hit. The
        /// radius is read when the collider is a circle.
        /// </summary>
        protected override void OnFirstEnable()
        {
            base.OnFirstEnable();

            _collider = GetComponent <Collider2D>();
            CircleCollider2D circleCollider = _collider as CircleCollider2D;
            if (circleCollider != null)
            {
                _radius = circleCollider.radius;
            }
        }

        public bool IsActive()
        {
            return gameObject.activeInHierarchy;
        }

        public void OnBulletEnter(AbstractBullet enteringBullet, Vector2 point)
        {
            if(SelfTrigger)
            {
                Trigger(enteringBullet, point);
            }
        }

        public void OnBulletExit(AbstractBullet exitingBullet)
        {

        }

        public void OnBulletStay(AbstractBullet stayingBullet)
        {

        }

        public override void Trigger(GameObject gameObject)
        {
            if(EditTimeTarget != null)
            {
                // A set EditTimeTarget replaces the triggering object, so every trigger acts on
                // that object's bullet.
                gameObject = EditTimeTarget;
            }

            AbstractBullet triggeringBullet = gameObject.GetComponentInParent<AbstractBullet>();
            if(triggeringBullet != null)
            {
                // No contact point is known on this path, so the point stays null.
                Trigger(triggeringBullet);
            }
        }

        public void Trigger(AbstractBullet bullet, Vector2? point = null)
        {
            if(IgnoredOwners.Contains(bullet.Owner))
            {
                return;
            }

            // With DoExecuteHit, the bullet hits this collider; otherwise it ends without a hit.
            if(DoExecuteHit)
            {
                bullet.ForceHit(_collider, point);
            }
            else
            {
                bullet.ForceEnd(point);
            }

            OnTrigger.Invoke();
        }
    }
}
