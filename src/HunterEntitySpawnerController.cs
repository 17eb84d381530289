/*
 * While started, periodically spawns entities at positioner points around the player. OnStart
 * detaches the follow positioner and runs a coroutine that waits Time seconds, holds off while the
 * player is engaged, then spawns. Before spawning, the positioner is moved onto the player and
 * turned toward this object. Cache must run before OnStart so the spawner uses the positioner.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(EntitySpawner))]
public class HunterEntitySpawnerController : MonoBehaviour, IInterfaceInitializable
{
    #region Public Fields
    public PositionerAbstract FollowPositioner;
    #endregion

    #region Private Fields
    EntitySpawner _entitySpawner;
    Coroutine _spawnRoutine;
    #endregion

    #region Serialize Fields
    /// <summary>
    /// Seconds between spawn attempts. It is read once when the coroutine starts, so a change takes
    /// effect on the next OnStart.
    /// </summary>
    public float Time = 5f;
    #endregion

    #region Public Functions
    public void Cache(TargetInterface ownerInterface)
    {
        _entitySpawner = GetComponent<EntitySpawner>();
        _entitySpawner.Positioner = FollowPositioner;
    }

    public void OnReset()
    {
    }

    public void OnSetup()
    {
    }
    #endregion

    #region Private Functions
    IEnumerator SpawnRoutine()
    {
        var waitTime = new WaitForSeconds(Time);
        var recheckDelay = new WaitForSeconds(3);
        while (true)
        {           
            yield return waitTime;

            // Polls every 3 seconds both before and after a spawn, so no spawn happens during an
            // engagement and the next interval starts only once the player is free again.
            while (PlayerEngagementRuntimeManager.Instance.IsEngaged)
                yield return recheckDelay;

            Spawn();
            while (PlayerEngagementRuntimeManager.Instance.IsEngaged)
                yield return recheckDelay;
        }
    }

    void Spawn()
    {
        Vector3 playerPos = CameraManager.Instance.PlayerPosition;

        FollowPositioner.transform.position = playerPos;

        Vector3 targetPos = playerPos;
        var diff = (Vector2)(targetPos - transform.position);
        // Negated so the vector points from the player back toward this object.
        diff *= -1;

        FollowPositioner.transform.rotation = Quaternion.Euler(0, 0, diff.ToAngleDegrees());


        var points = FollowPositioner.GetPositions(_entitySpawner.MaxSpawned);


        // Iterates backwards so RemoveAt does not shift the indices still to be checked. Only
        // circle positioners cast for blockers; other positioners keep every point.
        for(int i = points.Count - 1; i >= 0; i--)
        {
            if (FollowPositioner is PositionerCircle)
            {
                var circlePos = FollowPositioner as PositionerCircle;
                var blocked = circlePos.CastForOtherObjects(points[i], -1);
                if (blocked)
                    points.RemoveAt(i);
            }
        }

        _entitySpawner.SpawnAtPositions(points);
    }
    #endregion

    #region Corruption Events
    public void OnStart()
    {
        _spawnRoutine = StartCoroutine(SpawnRoutine());
        // Detached so that moving it to the player does not depend on this object's transform;
        // OnStop parents it back.
        FollowPositioner.transform.SetParent(null);
    }

    public void OnStop()
    {
        if (_spawnRoutine != null)
            StopCoroutine(_spawnRoutine);
        FollowPositioner.transform.SetParent(transform);
    }
    #endregion
}
