/*
 * Boss phase in which the boss stays immune and fires on a fixed interval while its orbiting
 * bullet balls must be destroyed. Every BulletActivationInterval, one ball still alive is picked
 * at random and asked to open its vulnerable window. Each ball death removes that ball from the
 * active list and decrements a counter. When the counter reaches zero, the death listeners are
 * detached and the controller moves to NextState.
 */
using UnityEngine;
using StatSystem;

public class MB_BH_DevelopmentState : BossState
{
	[Header("Read-only")]
	[SerializeField]
	float _fireStopwatch;
	[SerializeField]
	float _bulletActivationStopwatch;
	[SerializeField]
	int _numOfBallBulletsLeft;

	EntityWeaponSystemManager _bossEntityWeaponSystemManager;
	MB_BH_BossStateController _mb_bh_BossStateController;

	public float FireInterval = 1f;
	public float BulletBallsSpeed = 50f;

	public float BulletActivationInterval = 3f;
	[SerializeField]
	System.Collections.Generic.List<BulletBallController> _activeBulletBallControllers = new System.Collections.Generic.List<BulletBallController>();

	public override void StateEnter(BossStateController bossStateController)
	{
		base.StateEnter(bossStateController);

		_BossStateController.BossEnemyEntity.IsInvulnerableOverride = true;
		_bossEntityWeaponSystemManager = _BossStateController.BossEnemyEntity.GetComponentInChildren<EntityWeaponSystemManager>();

		// The cast yields null for any other controller type, so this state depends on being run
		// by an MB_BH_BossStateController.
		_mb_bh_BossStateController = bossStateController as MB_BH_BossStateController;

		foreach (BulletBallController bulletBallController in _mb_bh_BossStateController.BulletBallControllers)
		{
			bulletBallController.Speed = BulletBallsSpeed;
			bulletBallController.ShouldRotate = true;

			bulletBallController.GetComponent<EnemyEntity>().OnDied.AddListener(BulletBallOnDiedListener);
		}

		// The count is taken at entry, and each ball death subtracts one, so the state ends only
		// after as many deaths as there were balls here.
		_numOfBallBulletsLeft = _mb_bh_BossStateController.BulletBallControllers.Count;

		_BossStateController.BossEnemyEntity.GetComponent<Rotate2D>().RotationSpeed = 0f;

		_activeBulletBallControllers.AddRange(_mb_bh_BossStateController.BulletBallControllers);
	}

	public override void StateUpdate()
	{
		base.StateUpdate();

		_fireStopwatch += Time.deltaTime;
		_bulletActivationStopwatch += Time.deltaTime;

		if (_fireStopwatch >= FireInterval)
		{
			_fireStopwatch = 0f;

			_bossEntityWeaponSystemManager.ShootOnce();
		}

		if (_bulletActivationStopwatch >= BulletActivationInterval)
		{
			_bulletActivationStopwatch = 0f;

			// Random.Range with ints excludes the upper bound, so any list index can be chosen;
			// Deactivate ignores a ball that is already in a window.
			int randomIndex = Random.Range(0, _activeBulletBallControllers.Count);
			_activeBulletBallControllers[randomIndex].Deactivate();
		}
	}

	void BulletBallOnDiedListener(DestroyableStatEntity destroyableStatEntity)
	{
		// Dead balls leave the random pool, so later activations pick only living ones.
		_activeBulletBallControllers.Remove(destroyableStatEntity.GetComponent<BulletBallController>());

		_numOfBallBulletsLeft--;

		if (_numOfBallBulletsLeft == 0)
		{
			foreach (BulletBallController bulletBallController in _mb_bh_BossStateController.BulletBallControllers)
			{
				bulletBallController.GetComponent<EnemyEntity>().OnDied.RemoveListener(BulletBallOnDiedListener);
			}

			_BossStateController.ChangeState(NextState);
		}
	}
}
