/*
 * Opening laser boss phase in which the boss is immune while a charge particle effect plays for
 * LaserChargeTime. After that the effect stops and the boss weapon trigger is held until the state
 * ends after StateDuration. Exit releases the trigger and lifts the immunity. A death listener
 * removes the boss from the camera targets.
 */
using UnityEngine;
using StatSystem;

public class MB_Laser_IntroState : BossState
{
	public ParticleSystem LaserChargeParticleSystem;

	[Header("Read-only")]
	[SerializeField]
	float _stateStopwatch;
	[SerializeField]
	float _chargeStopwatch;
	[SerializeField]
	bool _isFiring;

	EntityWeaponSystemManager _bossEntityWeaponSystemManager;

	GameObject _bossEnemyEntity;

	public float StateDuration = 15f;
	public float LaserChargeTime = 1f;

	public override void StateEnter(BossStateController bossStateController)
	{
		base.StateEnter(bossStateController);

		_BossStateController.BossEnemyEntity.IsInvulnerableOverride = true;

		ParticleSystem.MainModule particleSystemMainModule = LaserChargeParticleSystem.main;
		// The main module is a struct handle, but writes to it still apply to the particle system;
		// the duration is matched to the charge time.
		particleSystemMainModule.duration = LaserChargeTime;

		LaserChargeParticleSystem.Play();


		_bossEnemyEntity = bossStateController.BossEnemyEntity.gameObject;

		CameraManager.Instance.AddTarget(_bossEnemyEntity.transform, 1f);

		bossStateController.BossEnemyEntity.OnDied.AddListener(BossEnemyEntityOnDiedListener);
    }

	public override void StateUpdate()
	{
		base.StateUpdate();

		_stateStopwatch += Time.deltaTime;
		_chargeStopwatch += Time.deltaTime;

		// _isFiring keeps the trigger from being pressed again, and the weapon manager that
		// StateExit releases is assigned only here.
		if (!_isFiring && _chargeStopwatch >= LaserChargeTime)
		{
			LaserChargeParticleSystem.Stop();

			_chargeStopwatch = 0f;
			_isFiring = true;

			_bossEntityWeaponSystemManager = _BossStateController.BossEnemyEntity.GetComponentInChildren<EntityWeaponSystemManager>();
			_bossEntityWeaponSystemManager.PressTrigger();
		}
		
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
		_bossEntityWeaponSystemManager.ReleaseTrigger();
	}

	void BossEnemyEntityOnDiedListener(DestroyableStatEntity destroyableStatEntity)
	{
		CameraManager.Instance.RemoveTarget(_bossEnemyEntity.transform);
	}
}
