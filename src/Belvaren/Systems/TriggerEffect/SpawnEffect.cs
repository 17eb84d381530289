/*
 * Spawns Prefab from the shared pool at this object's position when triggered, subject to a spawn
 * chance. It then configures the instance: rotation, damage owner, colour, scale, and the target
 * of the listed SetEntityStateEffects. Update can keep spawns pinned to this object each frame,
 * and OnEachDespawn can unparent the most recent spawn. OnSpawned listeners receive each spawn and
 * are cleared on every despawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Belvaren.Systems.TriggerEffect
{
    public class SpawnEffect : AbstractEffect
    {
        Transform _myTransform;
        public Transform Prefab;
        /// <summary>
        /// A value of 1 or more skips the roll. A value of 0.25 spawns when Random.value is at most
        /// 0.25, so about one trigger in four spawns.
        /// </summary>
        public float SpawnChance = 1;

        [Header("Parenting")]
        public Transform ParentTransform;
        [FormerlySerializedAs("DoParentToEffect")]
        public bool DoStayAtEffectPosition;

        public bool DetachOnDespawn;
        Transform _spawnTransform; //referenced in OnEachDespawn if DetachOnDespawn is true

        [Header("Rotation - local or identity")]
        public bool UseLocalRotation;

        public bool UseRotationToNearestEntity;
        public LayerMask RotationToNearestEntityCastMask;
        public float RotationToNearestEntityCastRadius = 10;

        [Header("Scale")]
        public bool UseCustomScale;
        public Vector3 CustomScale = Vector3.one;

        public bool UseParentScale;

        public bool UseCustomColor;
        public Color CustomColor = Color.white;


        [Header("IDamageCarriers only")]
        public bool GrabInterfaceInParent = false;
        public TargetInterface Owner;

        public SafeEvent<SpawnEffect, Transform> OnSpawned = new SafeEvent<SpawnEffect, Transform>();

        public List<SetEntityStateEffect> SpawneeTargetedEffects = new List<SetEntityStateEffect>();

        /// <summary>
        /// Spawns that Update keeps at this effect's position; the list is filled only while
        /// DoStayAtEffectPosition is set.
        /// </summary>
        List<Transform> _spawnedEntites = new List<Transform>();
        protected override void OnFirstEnable()
        {
            base.OnFirstEnable();

            _myTransform = transform;
        }

        private void OnDrawGizmosSelected()
        {
            if (UseRotationToNearestEntity)
            {
                GizmoUtilities.DrawCircle(transform.position, RotationToNearestEntityCastRadius, Color.yellow);
            }
        }

        /// <summary>
        /// Returns the angle in degrees toward the nearest collider on the mask within the radius.
        /// It compares squared distances, which avoids square roots, and it drops z by working in
        /// 2D. It returns 0 when nothing is found.
        /// </summary>
        float GetRotationToNearestEntity()
        {
            Vector2 myPosition = _myTransform.position;

            Collider2D[] nearbyColliders = Physics2D.OverlapCircleAll(myPosition, RotationToNearestEntityCastRadius, RotationToNearestEntityCastMask);

            float minSqrDistance = float.MaxValue;
            Vector2 minDistanceEntityPosition = Vector2.zero;

            for (int i = 0; i < nearbyColliders.Length; i++)
            {
                Collider2D foundCollider = nearbyColliders[i];
                Vector2 entityPosition = foundCollider.transform.position;

                float sqrMagnitude = (entityPosition - myPosition).sqrMagnitude;

                if (sqrMagnitude < minSqrDistance)
                {
                    minSqrDistance = sqrMagnitude;
                    minDistanceEntityPosition = entityPosition;
                }
            }

            if (minSqrDistance < float.MaxValue)
            {
                return (minDistanceEntityPosition - myPosition).ToAngleDegrees();
            }            

            return 0;
        }

        private void Update()
        {
            if(DoStayAtEffectPosition)
            {
                // Walks backwards so RemoveAt never shifts an entry that has not been visited yet.
                // Destroyed or inactive spawns stop being tracked.
                for (int i = _spawnedEntites.Count - 1; i >= 0; i--)
                {
                    if(_spawnedEntites[i] == null || !_spawnedEntites[i].gameObject.activeSelf)
                    {
                        _spawnedEntites.RemoveAt(i);
                    }
                    else
                    {
                        _spawnedEntites[i].position = _myTransform.position;
                    }
                }
            }
        }

        public override void Trigger(GameObject gameObject)
        {
            if(SpawnChance >= 1 || Random.value <= SpawnChance)
            {
                if (Prefab != null)
                {
                    // Handles a trigger that arrives before OnFirstEnable has cached the
                    // transform.
                    if (_myTransform == null)
                    {
                        _myTransform = transform;
                    }

                    Quaternion spawnRotation = UseLocalRotation ? _myTransform.rotation : Quaternion.identity;
                    // Nearest-entity rotation overrides UseLocalRotation, and it sets only the z
                    // angle.
                    if(UseRotationToNearestEntity)
                    {
                        spawnRotation = Quaternion.Euler(0, 0, GetRotationToNearestEntity());
                    }
                    Transform spawn = Utilities.Pool.Instance.Spawn(Prefab, _myTransform.position, spawnRotation, ParentTransform);

                    // Re-reads Owner from the parents on every spawn, replacing any inspector
                    // value, even with null.
                    if(GrabInterfaceInParent)
                    {
                        Owner = GetComponentInParent<TargetInterface>();
                    }

                    if (Owner != null)
                    {
                        IDamageCarrier dc = spawn.GetComponentInChildren<IDamageCarrier>();
                        dc.Setup(Owner, null);
                    }

                    if(UseCustomColor)
                    {
                        // Inactive children are coloured as well.
                        ColorShiftControl[] spawnedColorShiftControls = spawn.GetComponentsInChildren<ColorShiftControl>(true);
                        for (int i = 0; i < spawnedColorShiftControls.Length; i++)
                        {
                            spawnedColorShiftControls[i].SetColor(CustomColor);
                        }
                    }

                    if (UseCustomScale)
                    {
                        spawn.localScale = CustomScale;
                    }

                    // Applied after the custom scale, so when both flags are set this object's
                    // local scale overwrites CustomScale.
                    if(UseParentScale)
                    {
                        spawn.localScale = _myTransform.localScale;
                    }

                    if(DetachOnDespawn)
                    {
                        // Only the latest spawn is remembered, so only that spawn is unparented in
                        // OnEachDespawn.
                        _spawnTransform = spawn;
                    }

                    if(SpawneeTargetedEffects.Count > 0)
                    {
                        StatSystem.DestroyableStatEntity spawnedDSE = spawn.GetComponentInChildren<StatSystem.DestroyableStatEntity>();
                        if (spawnedDSE != null)
                        {
                            for (int i = 0; i < SpawneeTargetedEffects.Count; i++)
                            {
                                // Points each listed SetEntityStateEffect at the spawned entity.
                                // Those effects prefer EditTimeTarget, so their next trigger acts
                                // on this spawn. If the spawn has no entity, the earlier targets
                                // stay.
                                SpawneeTargetedEffects[i].EditTimeTarget = spawnedDSE;
                            }
                        }
                    }

                    if(DoStayAtEffectPosition)
                    {
                        _spawnedEntites.Add(spawn);
                    }

                    // Raised after all setup, so listeners receive the fully configured instance.
                    OnSpawned.Invoke(this, spawn);
                }
            }
        }

        protected override void OnEachDespawn()
        {
            base.OnEachDespawn();

            // Drops the listeners added during this lifetime so they do not fire for spawns after
            // the next enable.
            OnSpawned.ClearDelegate();

            if (DetachOnDespawn && _spawnTransform != null)
            {
                _spawnTransform.SetParent(null);
            }
        }
    }
}
