/*
 * Boss state controller for the shell turret. On Awake it takes NumOfBulletTriangles bullet
 * triangles from the pool, spaces them evenly on a circle of Radius around the boss, and keeps
 * them in BulletTriangleControllers for the states to drive. When the boss dies, the base handling
 * runs first and then every listed triangle goes back to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class MB_ShellTurret_BossStateController : BossStateController
{
    [Header("Custom State Variables")]
    public BulletTriangleController BulletTrianglePrefab;
    public int NumOfBulletTriangles = 3;
    public float Radius = 5f;

    public int TrianglesSortingOrder = 4;

    [Header("Read-only")]
    public List<BulletTriangleController> BulletTriangleControllers = new List<BulletTriangleController>();

    protected override void Awake()
    {
        base.Awake();

        SpawnLaserTriangles();
        BossEnemyEntity.OnDied.AddListener(BossEnemyEntityOnDiedListener);
    }

    public void SpawnLaserTriangles()
    {
        // For 3 triangles the step is 120 degrees, which places them at 0, 120 and 240 degrees
        // from the boss's +X axis.
        float spawnAngle = 360f / NumOfBulletTriangles;
        int sortOrderDirection = 1;
        for (int i = 0; i < NumOfBulletTriangles; i++)
        {
            float currentAngle = i * spawnAngle * Mathf.Deg2Rad;

            Vector3 spawnPos = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle)) * Radius;
            spawnPos += BossEnemyEntity.transform.position;

            Transform t = Pool.Instance.Spawn(BulletTrianglePrefab.transform, spawnPos, Quaternion.identity, transform);

            // The sign flips before it is used, so the first triangle gets TrianglesSortingOrder -
            // 1 and the second gets +1. The order keeps alternating, so neighbouring triangles
            // overlap one way and then the other.
            sortOrderDirection *= -1;
            t.gameObject.GetComponentInChildren<SpriteRenderer>().sortingOrder = TrianglesSortingOrder + sortOrderDirection;

            // Each triangle is rotated so that its +X axis points outward, away from the boss
            // centre.
            Vector3 aimDirection = t.position - BossEnemyEntity.transform.position;
            float aimingAngle = Mathf.Atan2(aimDirection.y, aimDirection.x) * Mathf.Rad2Deg;
            t.rotation = Quaternion.AngleAxis(aimingAngle, Vector3.forward);

            BulletTriangleController btc = t.GetComponent<BulletTriangleController>();
            BulletTriangleControllers.Add(btc);
        }
    }

    public void DespawnAllBulletBalls()
    {
        foreach (BulletTriangleController btc in BulletTriangleControllers)
            Pool.Instance.Despawn(btc.transform);
    }

    protected override void BossEnemyEntityOnDiedListener(StatSystem.DestroyableStatEntity destroyableStatEntity)
    {
        base.BossEnemyEntityOnDiedListener(destroyableStatEntity);
        DespawnAllBulletBalls();
    }
}
