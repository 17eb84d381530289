/*
 * Spawns a fixed number of pooled bullet balls around the boss on Awake, each on its own angle and
 * on a radius that grows with its index. All tracked balls are despawned when the boss dies. The
 * list of spawned controllers is public so the states can set speed and rotation and open the
 * vulnerable windows.
 */
using UnityEngine;
using StatSystem;

using Pool = Utilities.Pool;

public class MB_BH_BossStateController : BossStateController
{
	[Header("Custom State Variables")]
	public BulletBallController BulletBallPrefab;
	public int NumOfBulletBalls = 3;
	public float StartRadius = 5.0f;
	public float DistanceBetweenBalls = 1.5f;

	[Header("Read-only")]
	public System.Collections.Generic.List<BulletBallController> BulletBallControllers = new System.Collections.Generic.List<BulletBallController>();

	protected override void Awake()
	{
		base.Awake();

		// Spawn all bullet balls at the start
		for (int i = 0; i < NumOfBulletBalls; i++)
		{
			BulletBallControllers.Add(SpawnBulletBall(i));
		}

		BossEnemyEntity.OnDied.AddListener(BossEnemyEntityOnDiedListener);
	}

	public BulletBallController SpawnBulletBall(int index)
	{
		if (index >= NumOfBulletBalls)
		{
			Debug.LogWarning("Can't spawn more BulletBalls! Returning null!");
			return null;
		}

		// Spacing uses NumOfBulletBalls; with 3 balls they sit at 0, 120 and 240 degrees, at radii
		// 5, 6.5 and 8 with the default values.
		float anglePerTriangle = 360f / NumOfBulletBalls;
		float angle = index * anglePerTriangle * Mathf.Deg2Rad;

		Vector3 position = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * (StartRadius + (index * DistanceBetweenBalls));

		// The offset is built around the origin and then moved onto the boss position.
		position += BossEnemyEntity.transform.position;

		// Spawn bullet balls in specific angles
		Transform spawnedTransform = Pool.Instance.Spawn(BulletBallPrefab.transform, position, Quaternion.identity, transform);
		BulletBallController bulletBallController = spawnedTransform.GetComponent<BulletBallController>();
		
		// Center must be set before Initalize, which reads it to derive the orbit radius and start
		// angle.
		bulletBallController.Center = BossEnemyEntity.transform;
		bulletBallController.Initalize();

		return bulletBallController;
	}

	public void DespawnAllBulletBalls()
	{
		// Despawn all bullet balls
		foreach (BulletBallController bulletBallController in BulletBallControllers)
			Pool.Instance.Despawn(bulletBallController.transform, true);
	}

	protected override void BossEnemyEntityOnDiedListener(DestroyableStatEntity destroyableStatEntity)
	{
		base.BossEnemyEntityOnDiedListener(destroyableStatEntity);

		DespawnAllBulletBalls();
	}
}
