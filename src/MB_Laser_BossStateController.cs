/*
 * Places a ring of pooled laser triangles around the boss on Awake. Each triangle is turned to
 * face the boss, given the boss as its orbit center and kept in a public list for the states. All
 * of them are despawned when the boss dies.
 */
using UnityEngine;
using StatSystem;

using Pool = Utilities.Pool;

public class MB_Laser_BossStateController : BossStateController
{
	[Header("Custom State Variables")]
	public LaserTriangleController LaserTrianglePrefab;
	public int NumOfLaserTriangles = 3;
	public float Radius = 5.0f;
	public float AngleOffset = 45.0f;

	[Header("Read-only")]
	public System.Collections.Generic.List<LaserTriangleController> LaserTriangles = new System.Collections.Generic.List<LaserTriangleController>();

	protected override void Awake()
	{
		base.Awake();

		SpawnLaserTriangles();

		BossEnemyEntity.OnDied.AddListener(BossEnemyEntityOnDiedListener);
	}

	public void SpawnLaserTriangles()
	{
		float anglePerTriangle = 360f / NumOfLaserTriangles;

		for (int i = 0; i < NumOfLaserTriangles; i++)
		{
			// Spacing is even plus a fixed offset; with 3 triangles and AngleOffset 45, they sit
			// at 45, 165 and 285 degrees on Radius.
			float angle = (((i * anglePerTriangle) + (AngleOffset))) * Mathf.Deg2Rad;
			
			Vector3 position = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * Radius;

			position += BossEnemyEntity.transform.position;

			// Spawn laser triangles in specific angles
			Transform spawnedTransform = Pool.Instance.Spawn(LaserTrianglePrefab.transform, position, Quaternion.identity, transform);

			Vector3 direction = BossEnemyEntity.transform.position - spawnedTransform.position;
			// The direction points from the triangle to the boss, so this Z rotation turns the
			// triangle's local right axis toward the center.
			float spawnedAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

			spawnedTransform.rotation = Quaternion.AngleAxis(spawnedAngle, Vector3.forward);

			LaserTriangleController laserTriangleController = spawnedTransform.GetComponent<LaserTriangleController>();
			laserTriangleController.Center = BossEnemyEntity.transform;
			// Must follow setting Center, because Initalize reads it to get the orbit radius and
			// start angle.
			laserTriangleController.Initalize();

			LaserTriangles.Add(laserTriangleController);
		}
	}

	public void DespawnAllLaserTriangles()
	{
		// Despawn all laser triangles
		foreach (LaserTriangleController laserTriangleController in LaserTriangles)
			Pool.Instance.Despawn(laserTriangleController.transform, true);
	}

	protected override void BossEnemyEntityOnDiedListener(DestroyableStatEntity destroyableStatEntity)
	{
		base.BossEnemyEntityOnDiedListener(destroyableStatEntity);

		DespawnAllLaserTriangles();
	}
}
