/*
 * Drives the boss's second phase from Start. Every ring part listed by BossRingPartController is
 * pushed outward at once, then a wall is stretched between each pair of neighbouring parts. The
 * parts are then pulled in to TargetPartDistance, and ActiveObject is switched on. Each step waits
 * for all part coroutines of the previous step, while the walls keep following the parts every
 * physics step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossPhase2Manager : MonoBehaviour
{
    public float InnerRadius;

    [Header("Part logic")]
    public float PartCloseTime = 1;
    /// <summary>
    /// Distances are measured from this object's position; PartCloseTime sets the duration of both
    /// the expand and the close movement.
    /// </summary>
    public float TargetPartDistance = 17;
    public float ExpandPartDistance = 30;

    RingPart[] _ringParts;
    public GameObject ActiveObject;
    public Transform WallPrefab;
    public BossRingPartController PartController;

    private void Start()
    {
        BeginPhase2();
    }

    public void BeginPhase2()
    {
        //detach parts,
        //move them to positions
        //spawn walls
        StartCoroutine(PartControl());
    }

    IEnumerator PartControl()
    {
        List<BossRingPartController.BossRingPartDefinition> parts = PartController.BossRingParts;
        _ringParts = new RingPart[parts.Count];
        for (int index = 0; index < parts.Count; index++)
        {
            _ringParts[index] = parts[index].Part;
        }

        List<Coroutine> expansions = new List<Coroutine>();
        // All expansions start before any is awaited so the parts move together; the next loop
        // waits for each in turn.
        for (int a = 0; a < _ringParts.Length; a++)
        {
            expansions.Add(StartCoroutine(ExpandPart(_ringParts[a])));
        }

        for(int a = 0; a < expansions.Count; a++)
        {
            yield return expansions[a];
        }

        expansions.Clear();

        yield return SpawnWalls();


        for (int a = 0; a < _ringParts.Length; a++)
        {
            var p = _ringParts[a];
            expansions.Add(StartCoroutine(ClosePart(p)));
        }

        for (int a = 0; a < expansions.Count; a++)
        {
            yield return expansions[a];
        }

        ActiveObject.SetActive(true);
    }

    IEnumerator ExpandPart(RingPart rp)
    {
        float startTime = Time.time;
        Vector3 startPosition = rp.MyRigidbody.position;
        float startDistance = (startPosition - transform.position).magnitude;
        Vector2 normal = -((Vector2)transform.position - rp.MyRigidbody.position).normalized;

        rp.RepulsionFields.GameObjectSetActive(true);
        while (Time.time - startTime < PartCloseTime)
        {
            float t = (Time.time - startTime) / PartCloseTime;
            // The radius is interpolated linearly from its start: with startDistance 17 and
            // ExpandPartDistance 30, t = 0.5 gives 23.5.
            rp.MyRigidbody.MovePosition((Vector2)transform.position + normal * ((ExpandPartDistance - startDistance) * t + startDistance));
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator ClosePart(RingPart rp)
    {
        float startTime = Time.time;
        Vector3 startPosition = rp.MyRigidbody.position;
        float startDistance = (startPosition- transform.position).magnitude;
        Vector2 normal = -((Vector2)transform.position - rp.MyRigidbody.position).normalized;

        // Repulsion fields are on only while the parts expand.
        rp.RepulsionFields.GameObjectSetActive(false);
        while (Time.time - startTime < PartCloseTime)
        {
            float t = (Time.time - startTime) / PartCloseTime;
            // Unlike ExpandPart, this assigns the position directly instead of using MovePosition.
            rp.MyRigidbody.position = (Vector2)transform.position + normal * ((TargetPartDistance - startDistance) * t + startDistance);
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator SpawnWalls()
    {
        //0-1, 1-2, 2-3, 3-0
        for (int a = 0; a < _ringParts.Length; a++)
        {
            RingPart rp1 = _ringParts[a];
            // Pairs each part with the previous one, wrapping around: with four parts, a = 0 gives
            // (0 - 1 + 4) % 4 = 3.
            RingPart rp2 = _ringParts[(a - 1 + _ringParts.Length) % _ringParts.Length];
            ForceFieldSetup ffsetup = Utilities.Pool.Instance.Spawn(WallPrefab, Vector3.zero, Quaternion.identity).GetComponent<ForceFieldSetup>();

            // These coroutines are not awaited, so SpawnWalls returns after one frame while each
            // wall keeps adjusting.
            StartCoroutine(AdjustForceField(rp1, rp2, ffsetup));
        }
        yield return null;
    }

    IEnumerator AdjustForceField(RingPart rp, RingPart rp2, ForceFieldSetup ffsetup)
    {
        while(true)
        {
            yield return new WaitForFixedUpdate();
            // Stretches the wall every physics step from one part's second end to its neighbour's
            // first end.
            ffsetup.StretchBetweenNodes(rp.Ends[1].position, rp2.Ends[0].position);
        }
    }
}
