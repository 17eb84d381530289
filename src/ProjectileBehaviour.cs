/*
 * A bullet that moves its own transform: each FixedUpdate advances the inherited UpdateState by
 * the fixed step and turns the transform's right axis along the velocity. Homing searches for a
 * new target at most every 0.2 s and only turns the velocity, keeping its speed. Damage modifiers
 * are also passed to the EntityDamageEffect components beneath it, collected on first enable.
 */
using System;
using System.Collections.Generic;

using Belvaren.Systems.TriggerEffect;

using UnityEngine;

using Debug = UnityEngine.Debug;

public class ProjectileBehaviour : AbstractBullet
{
    [Header("Renderers")]
    public List<Renderer> Renderers = new List<Renderer>();

    /// <summary>
    /// Null until OnFirstEnable, so SetDamageModifier before then only updates the base.
    /// </summary>
    private EntityDamageEffect[] _damageEffects;
    private FiringPointBase[] _firingPoints;

    /// <summary>
    /// Negative infinity so the first homing call always searches.
    /// </summary>
    private float _lastTimeTargetSet = float.NegativeInfinity;
    private Transform _currentHomingTarget;
    /// <summary>
    /// Minimum fixed-time seconds between target searches.
    /// </summary>
    private const float HOMING_TARGET_REFRESH_TIME = .2f;

    public override Vector2 Position
    {
        get
        {
            return _myTransform.position;
        }
        set
        {
            _myTransform.position = value;
        }
    }

    protected override bool CanModifySpeed()
    {
        return true;
    }

    public override void SetDamageModifier(float damageModifier)
    {
        base.SetDamageModifier(damageModifier);

        if (_damageEffects != null)
        {
            for (int i = 0; i < _damageEffects.Length; i++)
            {
                _damageEffects[i].HealthChangeModifier = damageModifier;
            }
        }
    }

    /// <summary>
    /// Force mode is scaled by the fixed step, Impulse is added directly, other modes are ignored.
    /// </summary>
    public override void AddUnrestrictedForce(Vector2 forceVector, ForceMode2D mode)
    {
        switch (mode)
        {
            case ForceMode2D.Force:
                _currentVelocity += forceVector * 2 * Time.fixedDeltaTime;
                break;
            case ForceMode2D.Impulse:
                _currentVelocity += forceVector * 2;
                break;
            default:
                break;
        }
    }

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        // Damage effects are collected on each call, firing points only the first time.
        _damageEffects = GetComponentsInChildren<EntityDamageEffect>();
        if (_firingPoints == null)
        {
            _firingPoints = GetComponentsInChildren<FiringPointBase>();
        }
    }
    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();
    }
    protected override void OnEachDisable()
    {
        base.OnEachDisable();

        // Clears the target so a pooled reuse starts without one.
        _currentHomingTarget = null;
    }

    protected void FixedUpdate()
    {
        UpdateState(Time.fixedDeltaTime);

        // Setting right points the transform's x axis along the velocity.
        _myTransform.right = _currentVelocity;
    }

    protected override void HandleHoming()
    {
        if (_currentHomingTarget && !_currentHomingTarget.gameObject.activeInHierarchy)
        {
            _currentHomingTarget = null;
        }
        var stats = Stats.GetHomingDefinition();
        
        // Searches when there is no live target or targets can be lost, throttled below.
        if (_currentHomingTarget == null || !_currentHomingTarget.gameObject.activeInHierarchy || Data.HomingData.CanLoseTargets)
        {
            float time = Time.fixedTime;
            // With the last search at 1.0 s, a call at 1.15 s skips and one at 1.25 s searches;
            // skipped calls still steer toward the held target.
            if (HOMING_TARGET_REFRESH_TIME < time - _lastTimeTargetSet)
            {
                _lastTimeTargetSet = time;

                var mask = Data.HomingData.TargetMask;
                if (mask.value == 0)
                {
                    mask = Data.DamageMask;
                }
                var maxRange = stats.Range.Evaluate(CurrentLifetimeFactor);
                if (maxRange <= 0)
                {
                    Debug.LogWarning("Homing with a radius of 0! This is probably not right.", this);
                    return;
                }

                Transform target = null;

                Collider2D collider2d = Physics2D.OverlapCircle(_myTransform.position, maxRange, mask);
                if (collider2d != null)
                {
                    var direction = (Vector2)collider2d.transform.position - (Vector2)_myTransform.position;
                    var raycast = Physics2D.Raycast(_myTransform.position, direction, direction.magnitude, Data.CollisionMask);
                    bool noInBetweenThings = !Data.HomingData.CastCheckVisibility || raycast.collider == null || raycast.collider == collider2d || (raycast.rigidbody != null && raycast.rigidbody == collider2d.attachedRigidbody);
                    if (noInBetweenThings)
                    {
                        if (stats.IgnoreInvulnerable)
                        {
                            var destroyable = collider2d.GetComponentInParent<StatSystem.DestroyableStatEntity>();
                            if (destroyable != null && !destroyable.IsInvulnerable)
                            {
                                target = collider2d.transform;
                            }
                        }
                        else
                        {
                            target = collider2d.transform;
                        }
                    }
                }

                if (target != null)
                {
                    if (_currentHomingTarget != target)
                    {
                        var list = Data.HomingData.OnTargetAquired;
                        if (list != null)
                        {
                            ListExtension.TriggerAll(list, target.gameObject);
                        }

                        for (int i = 0; i < VisualModifiers.Count; i++)
                        {
                            VisualModifiers[i].HomingTargetFound(target);
                        }
                    }
                }
                else
                {
                    if (Data.HomingData.CanLoseTargets)
                    {
                        if (_currentHomingTarget != null)
                        {
                            var list = Data.HomingData.OnTargetLost;
                            if (list != null)
                            {
                                ListExtension.TriggerAll(list, _currentHomingTarget.gameObject);
                            }

                            for (int i = 0; i < VisualModifiers.Count; i++)
                            {
                                VisualModifiers[i].HomingTargetLost();
                            }
                        }
                    }
                }
                _currentHomingTarget = target;

            }
        }
        if (_currentHomingTarget != null)
        {
            var acceleration = stats.Acceleration.Evaluate(CurrentLifetimeFactor);
            // Adds acceleration toward the target, then renormalizes to _currentSpeed, so homing
            // only turns: velocity (5,0), acceleration 10, step 0.02 and a target straight up give
            // (5,0.2), rescaled to about (4.996,0.2).
            Velocity = (Velocity + Time.fixedDeltaTime * acceleration * ((Vector2)(_currentHomingTarget.position - _myTransform.position)).normalized).normalized * _currentSpeed;
        }
    }
}
