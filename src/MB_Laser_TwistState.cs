/*
 * Laser boss phase in which the boss is immune, the triangles orbit at TrianglesSpeed and a charge
 * effect plays. After LaserChargeTime, a delayed call stops the effect and holds the boss weapon
 * trigger. After StateDuration the state moves on. Exit lifts the immunity, releases the trigger
 * and stops the triangles orbiting.
 */
using UnityEngine;

public class MB_Laser_TwistState : BossState
{
	public ParticleSystem LaserChargeParticleSystem;

	[Header("Read-only")]
	[SerializeField]
	float _stateStopwatch;

	MB_Laser_BossStateController mb_Laser_BossStateController;
	EntityWeaponSystemManager _bossEntityWeaponSystemManager;

	public float StateDuration = 5f;
	public float LaserChargeTime = 1.5f;
	public float TrianglesSpeed = 25f;

	public override void StateEnter(BossStateController bossStateController)
	{
		base.StateEnter(bossStateController);

		_BossStateController.BossEnemyEntity.IsInvulnerableOverride = true;

		mb_Laser_BossStateController = bossStateController as MB_Laser_BossStateController;

		_bossEntityWeaponSystemManager = _BossStateController.BossEnemyEntity.GetComponentInChildren<EntityWeaponSystemManager>();

		ParticleSystem.MainModule particleSystemMainModule = LaserChargeParticleSystem.main;
		particleSystemMainModule.duration = LaserChargeTime;

		LaserChargeParticleSystem.Play();

		foreach (LaserTriangleController triangle in mb_Laser_BossStateController.LaserTriangles)
		{
			triangle.Speed = TrianglesSpeed;
			triangle.ShouldRotate = true;
		}

		// Invoke looks the method up by name, so renaming ActivateBossWeapon stops it being called
		// without any compile error.
		Invoke("ActivateBossWeapon", LaserChargeTime);
	}

	public override void StateUpdate()
	{
		base.StateUpdate();

		_stateStopwatch += Time.deltaTime;

		if (_stateStopwatch >= StateDuration)
		{
			_stateStopwatch = 0f;

			_BossStateController.ChangeState(NextState);
		}
	}

	public override void StateExit()
	{
		base.StateExit();

		_BossStateController.BossEnemyEntity.IsInvulnerableOverride = false;

		// Fetched again before the release, so the trigger is released on the boss's current
		// weapon manager.
		_bossEntityWeaponSystemManager = _BossStateController.BossEnemyEntity.GetComponentInChildren<EntityWeaponSystemManager>();
		_bossEntityWeaponSystemManager.ReleaseTrigger();

		foreach (LaserTriangleController triangle in mb_Laser_BossStateController.LaserTriangles)
		{
			triangle.ShouldRotate = false;
		}
	}

	void ActivateBossWeapon()
	{
		LaserChargeParticleSystem.Stop();

		_bossEntityWeaponSystemManager.PressTrigger();
	}
}
