/*
 * Tracks tagged targets inside a trigger collider and sets a child LineRenderer ring's alpha from
 * where the nearest target sits between the outer and inner circle radii. The first entry of each
 * target raises OnTargetEnter. When the list empties, OnTargetExit is raised and the original
 * alpha is restored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EnemyBombController : MonoBehaviour
{
    public string TargetTag = "Player";
    public CircleCollider2D OuterCircleCollider2D;
    public CircleCollider2D InnerCircleCollider2D;

    public Color RingColor = Color.red;

    public UnityEvent OnTargetEnter = new UnityEvent();
    public UnityEvent OnTargetExit = new UnityEvent();

    LineRenderer _ringLineRenderer;
    /// <summary>
    /// Captured in Awake because SetRingAlpha overwrites RingColor.a.
    /// </summary>
    float _originalColorAlpha;

    [Header("Read-Only")]
    [SerializeField]
    List<Transform> _targets = new List<Transform>();
    Transform _transform;

    void Awake()
    {
        _transform = transform;

        _ringLineRenderer = GetComponentInChildren<LineRenderer>();
        _ringLineRenderer.startColor = RingColor;
        _ringLineRenderer.endColor = RingColor;
        _originalColorAlpha = RingColor.a;
    }

    void Update()
    {
        Transform target = GetClosestTarget();
        if (target)
        {
            float distanceToTarget = Vector2.Distance(_transform.position, target.position);

            // With outer radius 5 and inner radius 1, a target at distance 3 gives |3-5|/4 = 0.5.
            // The outer edge gives alpha 0 and the inner edge gives 1; values beyond these are not
            // clamped.
            float lerpValue = Mathf.Abs(distanceToTarget - OuterCircleCollider2D.radius) / (OuterCircleCollider2D.radius - InnerCircleCollider2D.radius);
            SetRingAlpha(lerpValue);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(TargetTag))
        {
            Transform target = other.transform;
            // This guard makes a target with several colliders count once and fire OnTargetEnter
            // once.
            if (!_targets.Contains(target))
            {
                _targets.Add(target);
                OnTargetEnter.Invoke();
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Remove changes nothing for a transform that is not in the list.
        _targets.Remove(other.transform);
        if (_targets.Count == 0)
        {
            SetRingAlpha(_originalColorAlpha);
            OnTargetExit.Invoke();
        }
    }

    void SetRingAlpha(float newAlpha)
    {
        RingColor.a = newAlpha;
        Color color = RingColor;
        _ringLineRenderer.endColor = _ringLineRenderer.startColor = color;
    }

    /// <summary>
    /// A linear scan that compares the current best with each later target; on a tie the earlier
    /// target is kept.
    /// </summary>
    Transform GetClosestTarget()
    {
        if (_targets.Count == 0)
            return null;

        Transform closest = _targets[0];
        for (int i = 1; i < _targets.Count; i++)
        {
            float dist1 = Vector2.Distance(_transform.position, closest.position);
            float dist2 = Vector2.Distance(_transform.position, _targets[i].position);
            if (dist1 > dist2)
            {
                closest = _targets[i];
            }
        }
        return closest;
    }
}
