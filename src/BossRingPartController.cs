/*
 * Detaches ring parts from the boss and flies them out to a set radius. A part is detached when
 * every generator listed for it has died, or all parts at once when the parent BossStateManager
 * raises OnStateChange. Detaching starts the part's destruction and waits until its angle around
 * this object is near its ValidAngles entry. It then unparents the part and moves it radially
 * along RadiusCurve over DetachTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using StatSystem;
using System;

public class BossRingPartController : MonoBehaviour
{
    /// <summary>
    /// This is the tolerance in degrees between a part's current and target angle before its detach
    /// movement starts.
    /// </summary>
    private const float MAX_ANGLE_DELTA = 2;

    [Serializable]
    public class BossRingPartDefinition
    {
        public RingPart Part;

        /// <summary>
        /// This flag stops a part from being detached twice; NonSerialized keeps it out of saved
        /// inspector data.
        /// </summary>
        [NonSerialized]
        public bool _isDetached = false;

        public Rigidbody2D RingPartRigidbody => Part.MyRigidbody;

        public List<DestroyableStatEntity> Generators = new List<DestroyableStatEntity>();
    }

    public List<BossRingPartDefinition> BossRingParts = new List<BossRingPartDefinition>();
    /// <summary>
    /// ValidAngles is indexed in parallel with BossRingParts, so it needs at least as many entries.
    /// </summary>
    public List<float> ValidAngles = new List<float>();
    public float RadiusBase;
    public AnimationCurve RadiusCurve;
    public float DetachTime = 5;

    private Transform _myTransform;
    private bool _isDestroyDisable = false;

    private void OnDrawGizmosSelected()
    {
        Color old = Gizmos.color;

        Gizmos.color = Color.green;
        if(BossRingParts!=null)
        foreach(var v in BossRingParts)
        {
            if(v==null || v.RingPartRigidbody == null || v.Generators == null)
            {
                continue;
            }
            foreach (var g in v.Generators)
            {
                if(g == null)
                {
                    continue;
                }
                GizmoUtilities.DrawArrow(v.RingPartRigidbody.position, (Vector2)g.transform.position - v.RingPartRigidbody.position, Gizmos.color);
            }
        }

        Gizmos.color = old;
    }

    private void OnEnable()
    {
        //setup generators
        _myTransform = transform;
        for (int a = 0; a < BossRingParts.Count; a++)
        {
            BossRingPartDefinition bossRingPart = BossRingParts[a];
            for (int b = 0; b < bossRingPart.Generators.Count; b++)
            {
                var generatorEntity = bossRingPart.Generators[b];
                generatorEntity.OnDied.AddListener(OnEntityDiedListener);
            }
        }

        // Requires a BossStateManager on this object or a parent; without one this line throws.
        GetComponentInParent<BossStateManager>().OnStateChange.AddListener(DetachAndMoveAll);
    }

    private void OnDestroy()
    {
        _isDestroyDisable = true;
    }

    private void OnDisable()
    {
        if(!_isDestroyDisable)
        {
            var stateManager = GetComponentInParent<BossStateManager>();
            if(stateManager != null)
            {
                stateManager.OnStateChange.RemoveListener(DetachAndMoveAll);
            }
            else
            {
                Debug.LogWarning("Boss State Manager not found on !_isDestroyDisable on object " + gameObject.name, gameObject);
            }
        }
        
    }

    public void OnEntityDiedListener(DestroyableStatEntity entity)
    {
        entity.OnDied.RemoveListener(OnEntityDiedListener);
        for (int a = 0; a < BossRingParts.Count; a++)
        {
            BossRingPartDefinition bossRingPart = BossRingParts[a];

            // An entity may be listed under several parts, and each list it empties detaches that
            // part.
            if (bossRingPart.Generators.Remove(entity) && bossRingPart.Generators.Count == 0)
            {
                DetachAndMove(a);
            }
        }
    }

    [ContextMenu("Detach all")]
    public void DetachAndMoveAll()
    {
        for (int a = 0; a < BossRingParts.Count; a++)
        {
            DetachAndMove(a);
        }
    }

    public void DetachAndMove(int index)
    {
        DetachAndMove(BossRingParts[index]);
    }

    public void DetachAndMove(BossRingPartDefinition target)
    {
        // Repeated requests, such as a generator death followed by DetachAndMoveAll, start the
        // movement only once.
        if(target._isDetached)
        {
            return;
        }

        target._isDetached = true;

        // The rotation center is captured now, so later movement of this object does not shift the
        // radial path.
        StartCoroutine(MoveToPositionCoroutine(target, _myTransform.position));
    }

    private IEnumerator MoveToPositionCoroutine(BossRingPartDefinition target, Vector2 rotationCenter)
    {
        //start destruction
        target.Part.TriggerStartDestruction();

        Vector2 radiiVector = target.RingPartRigidbody.position - rotationCenter;
        float currentAngle = radiiVector.ToAngleDegrees();

        int targetAngleIndex = -1;
        for (int a = 0; a < BossRingParts.Count; a++)
        {
            if (BossRingParts[a] == target)
            {
                targetAngleIndex = a;
                break;
            }
        }

        float targetAngle = ValidAngles[targetAngleIndex];

        // Polls every physics step until the part has turned to within tolerance; nothing here
        // rotates it.
        while(MAX_ANGLE_DELTA < Mathf.Abs(targetAngle - currentAngle))
        {
            yield return new WaitForFixedUpdate();
            radiiVector = target.RingPartRigidbody.position - rotationCenter;
            currentAngle = radiiVector.ToAngleDegrees();
        }

        float distance = radiiVector.magnitude;
        radiiVector.Normalize();

        // Unparenting keeps the world position, so the radial movement starts where the part is.
        target.RingPartRigidbody.transform.SetParent(null, true);

        //while detaching
        float startTime = Time.fixedTime;
        target.Part.TriggerStartDetach();
        while (true)
        {
            float factor = (Time.fixedTime - startTime) / DetachTime;
            if (factor >= 1)
            {
                break;
            }

            // The radius is distance + (RadiusBase - distance) * curve(factor): with distance 10,
            // RadiusBase 20 and a curve value of 0.5, the part sits 15 units out.
            target.RingPartRigidbody.MovePosition(rotationCenter + radiiVector * (distance + (RadiusBase - distance) * RadiusCurve.Evaluate(factor)));
            yield return new WaitForFixedUpdate();
        }

        //invoke detached
        target.Part.TriggerEndDetach();
    }
}
