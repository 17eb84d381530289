/*
 * Fires the trigger effect on 2D collisions and, when AllowBullets is set, on bullet callbacks,
 * filtered by TriggeringLayers. Type selects the phase. For collisions, _timeLeft counts down in
 * FixedUpdate and is set to StayTriggerPeriod on each firing. Enter and Exit need it at or below
 * zero, StayTimed strictly below zero, and Stay ignores it. Bullet callbacks ignore the timer and
 * have no StayTimed form.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
	public class OnCollision2DTrigger: AbstractTrigger, IBulletAffector
	{
		public enum TriggerEventType { Enter, Exit, Stay, StayTimed }

		public TriggerEventType Type;
		/// <summary>
		/// ~0 sets every bit, so by default every layer counts.
		/// </summary>
		public LayerMask TriggeringLayers = ~0;
        public bool AllowBullets = false;
        public float StayTriggerPeriod = 0f;

        /// <summary>
        /// Keeps falling without limit while nothing fires. With the default period of zero, Enter
        /// and Exit fire on every event.
        /// </summary>
        private float _timeLeft = 0f;

		private void OnCollisionEnter2D(Collision2D collision)
		{
            if (Type == TriggerEventType.Enter && _timeLeft <= 0f)
            {
                if (CheckObject(collision.gameObject))
                {
                    _timeLeft = StayTriggerPeriod;

                    Trigger(collision.gameObject);
                }
            }
		}

        private void FixedUpdate()
        {
            _timeLeft -= Time.fixedDeltaTime;
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            if (Type == TriggerEventType.Stay)
            {
                if (CheckObject(collision.gameObject))
                {
                    Trigger(collision.gameObject);
                }
            }
            else if(Type == TriggerEventType.StayTimed && _timeLeft < 0f)
            {
                if (CheckObject(collision.gameObject))
                {
                    Trigger(collision.gameObject);

                    _timeLeft = StayTriggerPeriod;
                }
            }
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            if (Type == TriggerEventType.Exit && _timeLeft <= 0f)
            {
                if (CheckObject(collision.gameObject))
                {
                    _timeLeft = StayTriggerPeriod;

                    Trigger(collision.gameObject);
                }
            }
        }

        public bool CheckObject(GameObject go)
        {
            // Builds a bit for the object's layer and tests it against the mask. For example,
            // layer 8 gives 256, which passes only if bit 8 of the mask is set.
            return ((1 << go.layer) & TriggeringLayers) != 0;
        }

        public void OnBulletEnter(AbstractBullet enteringBullet, Vector2 point)
        {
            if(AllowBullets)
            {
                if (Type == TriggerEventType.Enter)
                {
                    Debug.Log(CheckObject(enteringBullet.gameObject));
                    if (CheckObject(enteringBullet.gameObject))
                    {
                        Trigger(enteringBullet.gameObject);
                    }
                }
            }
        }

        public void OnBulletExit(AbstractBullet exitingBullet)
        {
            if (AllowBullets)
            {
                if (Type == TriggerEventType.Exit)
                {
                    if (CheckObject(exitingBullet.gameObject))
                    {
                        Trigger(exitingBullet.gameObject);
                    }
                }
            }
        }

        public void OnBulletStay(AbstractBullet stayingBullet)
        {
            if (AllowBullets)
            {
                if (Type == TriggerEventType.Stay)
                {
                    if (CheckObject(stayingBullet.gameObject))
                    {
                        Trigger(stayingBullet.gameObject);
                    }
                }
            }
        }

        public bool IsActive()
        {
            // Reports whether the object is active in the hierarchy, not whether this component is
            // enabled.
            return gameObject.activeInHierarchy;
        }
    }
}
