/*
 * Timed boss phase in which the boss becomes damageable, spins at BossRotationSpeed and fires
 * every FireInterval, while bullet balls are spawned one by one at evenly spread times. After
 * StateDuration it moves to NextState. All stopwatches and the spawn index reset on entry, so each
 * visit starts fresh.
 */
using UnityEngine;

public class MB_BH_TwistState : BossState
{
	[Header("Read-only")]
	[SerializeField]
	float _stateStopwatch;
	[SerializeField]
	float _fireStopwatch;
	[SerializeField]
	float _ballSpawnInterval;
	[SerializeField]
	float _ballSpawnStopwatch;

	int _ballSpawnIndex;

	MB_BH_BossStateController _mb_bg_BossStateController;

	EntityWeaponSystemManager _bossEntityWeaponSystemManager;

	public float StateDuration = 5f;
	public float BulletBallsSpawnDuration = 4.5f;
	public float FireInterval = 0.25f;
	public float BossRotationSpeed = 50f;

	public override void StateEnter(BossStateController bossStateController)
	{
		base.StateEnter(bossStateController);

		_BossStateController.BossEnemyEntity.IsInvulnerableOverride = false;

		_BossStateController.BossEnemyEntity.GetComponent<Rotate2D>().RotationSpeed = BossRotationSpeed;
		_bossEntityWeaponSystemManager = _BossStateController.BossEnemyEntity.GetComponentInChildren<EntityWeaponSystemManager>();
		_mb_bg_BossStateController = bossStateController as MB_BH_BossStateController;

		// Spreads the spawns over BulletBallsSpawnDuration by the current list count; 4.5 s with 3
		// balls spawns one every 1.5 s.
		_ballSpawnInterval = BulletBallsSpawnDuration / _mb_bg_BossStateController.BulletBallControllers.Count;

		_stateStopwatch = 0f;
		_fireStopwatch = 0f;
		_ballSpawnStopwatch = 0f;
		_ballSpawnIndex = 0;
	}

	public override void StateUpdate()
	{
		base.StateUpdate();

		_stateStopwatch += Time.deltaTime;
		_fireStopwatch += Time.deltaTime;
		_ballSpawnStopwatch += Time.deltaTime;

		if (_fireStopwatch >= FireInterval)
		{
			_fireStopwatch = 0f;

			_bossEntityWeaponSystemManager.ShootOnce();
		}

		if (_ballSpawnStopwatch >= _ballSpawnInterval)
		{
			_ballSpawnStopwatch = 0f;
			// An index at or past NumOfBulletBalls makes SpawnBulletBall log a warning and return
			// null, and the result is not kept here.
			_mb_bg_BossStateController.SpawnBulletBall(_ballSpawnIndex);
			_ballSpawnIndex++;
		}

		if (_stateStopwatch >= StateDuration)
		{
			_stateStopwatch = 0f;

			_BossStateController.ChangeState(NextState);
		}
	}
}
