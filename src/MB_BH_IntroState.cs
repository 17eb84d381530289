/*
 * Opening boss phase that sets the bullet balls orbiting at a set speed, adds the boss as a camera
 * target and fires once per FireInterval. A health listener moves to NextState once health falls
 * to or below HPTransitionPercentage of HealthMax, and it is removed on exit. A death listener
 * removes the boss from the camera targets.
 */
using UnityEngine;
using UnityEngine.Events;
using StatSystem;

public class MB_BH_IntroState : BossState
{
	[Range(0, 1)]
	public float HPTransitionPercentage;

	float _stopwatch;
	EntityWeaponSystemManager _bossEntityWeaponSystemManager;

	GameObject _bossEnemyEntity;

	public float FireInterval = 1f;
	public float BulletBallsSpeed = 50f;
	
    public override void StateEnter(BossStateController bossStateController)
	{
		base.StateEnter(bossStateController);

		_BossStateController.BossEnemyEntity.OnHealthChanged.AddListener(OnHealthChangedListener);
		_bossEntityWeaponSystemManager = _BossStateController.BossEnemyEntity.GetComponentInChildren<EntityWeaponSystemManager>();

        MB_BH_BossStateController mb_bh_BossStateController = bossStateController as MB_BH_BossStateController;

		foreach(BulletBallController bulletBallController in mb_bh_BossStateController.BulletBallControllers)
		{
			bulletBallController.Speed = BulletBallsSpeed;
			bulletBallController.ShouldRotate = true;
		}

		// Kept so the death listener can still reach the boss transform.
		_bossEnemyEntity = bossStateController.BossEnemyEntity.gameObject;

		CameraManager.Instance.AddTarget(_bossEnemyEntity.transform, 1f);

        bossStateController.BossEnemyEntity.OnDied.AddListener(BossEnemyEntityOnDiedListener);
    }

	public override void StateUpdate()
	{
        base.StateUpdate();

		_stopwatch += Time.deltaTime;

		if (_stopwatch >= FireInterval)
		{
			_stopwatch = 0f;

			_bossEntityWeaponSystemManager.ShootOnce();
		}
	}

	public override void StateExit()
	{
		base.StateExit();

		_BossStateController.BossEnemyEntity.OnHealthChanged.RemoveListener(OnHealthChangedListener);
	}

	void OnHealthChangedListener(DestroyableStatEntity destroyableStatEntity, float oldValue, float newValue)
	{
		// Runs on every health change, whatever its direction; with HealthMax 200 and a 0.6
		// threshold, the switch happens once health is 120 or less.
		float percentage = newValue / _BossStateController.BossEnemyEntity.HealthMax;

		if (percentage <= HPTransitionPercentage)
			_BossStateController.ChangeState(NextState);
	}

	void BossEnemyEntityOnDiedListener(DestroyableStatEntity destroyableStatEntity)
	{
		CameraManager.Instance.RemoveTarget(_bossEnemyEntity.transform);
	}
}
