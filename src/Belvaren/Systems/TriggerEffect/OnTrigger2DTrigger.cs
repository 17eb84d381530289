/*
 * Fires the trigger from 2D trigger-collider events, and optionally from bullet callbacks, after
 * filtering by layer, tag and entity state. It can fire on enter, on exit, on every stay, or on
 * stays throttled to StayTriggerPeriod. It keeps its own set of colliders that are inside. In
 * FixedUpdate it makes an exit for any of them that no longer touches this object's collider. With
 * entity filtering, an entity turned away on Enter for being hidden or invulnerable is remembered.
 * It fires later once it passes the check, or is dropped when it leaves.
 */
using System.Collections.Generic;
using UnityEngine;

using StatSystem;
using Belvaren.Systems.TriggerEffect;

namespace Belvaren.Systems.TriggerEffect
{
    public class OnTrigger2DTrigger : AbstractTrigger, IBulletAffector
    {
        public enum TriggerEventType { Enter, Exit, Stay, StayTimed }
        public LayerMask TriggeringLayers = -1;

        public TriggerEventType Type;

        /// <summary>
        /// When set, events from colliders that are themselves triggers are ignored, so only solid
        /// colliders count.
        /// </summary>
        public bool ForceCollider;

        public bool AllowBullets;

        public bool UseTags;
        public bool InvertTags;
        public string TriggeringTag;
        /// <summary>
        /// Cooldown in seconds, shared through _timeLeft by Enter, Exit and StayTimed firing.
        /// </summary>
        public float StayTriggerPeriod;


        Collider2D _myCollider;
        /// <summary>
        /// Holds the colliders that passed CheckObject on entering. _insideCount matches its size,
        /// so FixedUpdate can skip the scan when it is empty.
        /// </summary>
        private HashSet<Collider2D> _inside = new HashSet<Collider2D>();
        int _insideCount;


        [Header("Entity")]
        public bool UseEntityFiltering;


        public bool AllowNonEntity = true;
        public bool AllowHidden = true;
        public bool AllowInvulnerable = true;

        /// <summary>
        /// Decreases by fixedDeltaTime every physics step. Enter and Exit may fire once it is at or
        /// below zero; StayTimed needs it below zero.
        /// </summary>
        float _timeLeft;

        /// <summary>
        /// Entities turned away on Enter only for being invulnerable or hidden. FixedUpdate fires
        /// for the first of them that now passes CheckObject.
        /// </summary>
        [SerializeField]
        List<EntityInterface> FilteredEntities = new List<EntityInterface>();

        protected override void OnFirstEnable()
        {
            base.OnFirstEnable();
            // Searched in the children, including inactive ones. FixedUpdate needs it whenever
            // colliders are tracked as inside.
            _myCollider = GetComponentInChildren<Collider2D>(true);
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (!ForceCollider || !collision.isTrigger)
            {
                // Tracking runs for every Type, not just Enter, so the touch check in FixedUpdate
                // also drives Exit. HashSet.Add returns false for a duplicate, which keeps the
                // count accurate.
                if (CheckObject(collision.gameObject) && _inside.Add(collision)) _insideCount++;
            }

            if (Type == TriggerEventType.Enter)
            {
                if (!ForceCollider || !collision.isTrigger)
                {
                    // Example: with StayTriggerPeriod 0.5, an enter fires and a second enter 0.2 s
                    // later is ignored. CheckObject here may also queue a hidden or invulnerable
                    // entity in FilteredEntities.
                    if (_timeLeft <= 0 && CheckObject(collision.gameObject))
                    {
                        _timeLeft = StayTriggerPeriod;
                        Trigger(collision.gameObject);
                    }
                }
            }
        }

        void FixedUpdate()
        {
            _timeLeft -= Time.fixedDeltaTime;

            if (_insideCount > 0)
            {
                // Exits are gathered first and applied after the loop, because OnTriggerExit2D
                // removes from _inside and the set cannot change while it is being enumerated.
                List<Collider2D> notTouching = null;

                foreach (var insideCollider in _inside)
                {
                    if (_myCollider.IsTouching(insideCollider) == false)
                    {
                        if (notTouching == null)
                        {
                            notTouching = new List<Collider2D>();
                        }

                        notTouching.Add(insideCollider);
                    }
                }

                if (notTouching != null)
                {
                    for (int i = 0; i < notTouching.Count; i++)
                    {
                        OnTriggerExit2D(notTouching[i]);
                    }

                    notTouching.Clear();
                }
            }

            // Fires for at most one waiting entity per step, then clears all the others. An entity
            // is queued again only when CheckObject turns it away again on Enter.
            if (UseEntityFiltering)
            {
                foreach (var entity in FilteredEntities)
                {
                    if (CheckObject(entity.gameObject))
                    {
                        Trigger(entity.gameObject);
                        FilteredEntities.Clear();

                        break;
                    }
                }
            }
        }

        void OnDisable()
        {
            FilteredEntities.Clear();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _inside.Clear();
            _insideCount = 0;
            FilteredEntities.Clear();
        }

        void OnTriggerStay2D(Collider2D collision)
        {
            if (Type == TriggerEventType.Stay)
            {
                if (!ForceCollider || !collision.isTrigger)
                {
                    if (CheckObject(collision.gameObject))
                    {
                        Trigger(collision.gameObject);

                    }
                }
            }
            else if (Type == TriggerEventType.StayTimed)
            {
                // This check is strictly below zero, unlike Enter and Exit. The cooldown restarts
                // only after a successful fire.
                if (_timeLeft < 0)
                {
                    if (!ForceCollider || !collision.isTrigger)
                    {
                        if (CheckObject(collision.gameObject))
                        {
                            Trigger(collision.gameObject);
                            _timeLeft = StayTriggerPeriod;

                        }
                    }
                }
            }
        }

        void OnTriggerExit2D(Collider2D collision)
        {
            // Also reached from the exits made in FixedUpdate. Exit firing happens only for
            // colliders that were being tracked inside.
            var removed = _inside.Remove(collision);

            if (removed) _insideCount--;

            // Unity's overloaded null comparison is true for destroyed colliders. Those are
            // untracked without firing.
            if (Type == TriggerEventType.Exit && removed && collision != null)
            {
                if (!ForceCollider || !collision.isTrigger)
                {
                    if (_timeLeft <= 0 && CheckObject(collision.gameObject))
                    {
                        _timeLeft = StayTriggerPeriod;
                        Trigger(collision.gameObject);
                    }
                }
            }

            if (UseEntityFiltering && collision != null)
            {
                // Leaving removes the entity from the waiting list, so it cannot fire after it has
                // gone.
                var ei = collision.gameObject.GetComponentInParent<EntityInterface>(true);

                if (ei) FilteredEntities.Remove(ei);
            }
        }

        public bool CheckObject(GameObject go)
        {
            // Passes when the layer bit is in TriggeringLayers and, with UseTags set, the tag
            // match differs from InvertTags. Example: InvertTags true with a matching tag gives
            // true != true, which rejects.
            bool check = (TriggeringLayers & 1 << go.layer) != 0 && (!UseTags || go.CompareTag(TriggeringTag) != InvertTags);

            if (check && UseEntityFiltering)
            {

                EntityInterface ei = go.GetComponentInParent<EntityInterface>(true);

                // An object with no EntityInterface in its parents passes only if AllowNonEntity
                // is set.
                if (ei != null)
                {
                    var check2 = (AllowInvulnerable || ei.IsInvulnerable == false)
                        && (AllowHidden || ei.IsHidden == false);

                    // Only Enter-type triggers queue entities they turn away, and each entity is
                    // added only once.
                    if (UseEntityFiltering && check2 == false && Type == TriggerEventType.Enter)
                    {
                        if (FilteredEntities.Contains(ei) == false)
                        {
                            FilteredEntities.Add(ei);
                        }
                    }

                    return check2;
                }
                else
                {
                    return AllowNonEntity;
                }
            }
            else
            {

                return check;
            }
        }

        /// <summary>
        /// Bullet callbacks fire only for the matching Type. They skip ForceCollider, inside
        /// tracking and the cooldown.
        /// </summary>
        public void OnBulletEnter(AbstractBullet enteringBullet, Vector2 point)
        {
            if (AllowBullets && Type == TriggerEventType.Enter && CheckObject(enteringBullet.gameObject))
            {
                Trigger(enteringBullet.gameObject);
            }
        }

        public void OnBulletExit(AbstractBullet exitingBullet)
        {
            if (AllowBullets && Type == TriggerEventType.Exit && CheckObject(exitingBullet.gameObject))
            {
                Trigger(exitingBullet.gameObject);
            }
        }

        public void OnBulletStay(AbstractBullet stayingBullet)
        {
            if (AllowBullets && Type == TriggerEventType.Stay && CheckObject(stayingBullet.gameObject))
            {
                Trigger(stayingBullet.gameObject);
            }
        }

        /// <summary>
        /// Reports active while the GameObject is active in the hierarchy, whatever the component's
        /// enabled state.
        /// </summary>
        public bool IsActive()
        {
            return gameObject.activeInHierarchy;
        }
    }
}
