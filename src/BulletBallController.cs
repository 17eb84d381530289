/*
 * Moves a pooled ball in a circle around a center transform. On request it runs a timed sequence:
 * the ball eases to a stop, becomes damageable, fires once, then resumes orbiting. Initalize must
 * run after Center is set, so the radius and starting angle come from where the ball currently
 * sits. FixedUpdate then advances the angle by Speed on each physics step. The Vulnerable
 * coroutine changes the same Speed value and stores its pre-slowdown value, so OnDisable can
 * restore it if the object is disabled mid-sequence.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class BulletBallController : MonoBehaviour
{
	[Header("Movement Properties")]
	public bool ShouldRotate;
	public Transform Center;

	[Header("Read-only")]
	bool _isVulnerable;
	Rigidbody2D _rigibody2D;
	EnemyEntity _enemyEntity;
	EntityWeaponSystemManager _entityWeaponSystemManager;
	float _radius;
	float _angle;
	bool _isVulnerableRunning;
	/// <summary>
	/// Speed captured when a sequence starts; OnDisable writes it back only while
	/// _isVulnerableRunning is set.
	/// </summary>
	float _originalSpeed;

	public float VulnerableDuration = 2.0f;
	public float SpeedUpSlowDownTime = 0.25f;
	public float Speed = 20f;

	[SerializeField]
	UnityEvent OnActivate = new UnityEvent();
	[SerializeField]
	UnityEvent OnDeactive = new UnityEvent();

	void Awake()
	{
		_rigibody2D = GetComponentInChildren<Rigidbody2D>();
		_enemyEntity = GetComponent<EnemyEntity>();
		_entityWeaponSystemManager = GetComponent<EntityWeaponSystemManager>();
	}

	void OnEnable()
	{
		ShouldRotate = false;
		_isVulnerable = false;
		// Each enable starts with orbiting off and the enemy entity immune; only a running
		// sequence opens the damage window.
		_enemyEntity.IsInvulnerableOverride = true;
	}

	void FixedUpdate()
	{
		if (ShouldRotate)
		{
			// The angle is in degrees; at Speed 20 and a 0.02 s physics step it advances 0.4
			// degrees per step.
			_angle += Speed * Time.fixedDeltaTime;

			float angleFixed = _angle * Mathf.Deg2Rad;
			Vector2 position = new Vector2(Mathf.Cos(angleFixed), Mathf.Sin(angleFixed)) * _radius;

			_rigibody2D.MovePosition((Vector2)Center.position + position);
		}
	}

	void OnDisable()
	{
		ShouldRotate = false;
		_isVulnerable = false;
		if (_isVulnerableRunning)
		{
			Speed = _originalSpeed;
			_isVulnerableRunning = false;
		}
	}

	public void Initalize()
	{
		_radius = Vector3.Distance(Center.position, _rigibody2D.position);

		// Calculate the angle between the center and the transform position
		float angle = Mathf.Atan2(transform.position.y - Center.position.y, transform.position.x - Center.position.x);
		// Atan2 returns -180 to 180 degrees, and adding a full turn keeps the start angle positive
		// without moving the ball; a ball directly below the center starts at 270.
		_angle = 360 + (angle * Mathf.Rad2Deg);
	}

	IEnumerator Vulnerable()
	{
		float originalSpeed = Speed;
		_originalSpeed = originalSpeed;
		_isVulnerableRunning = true;
		float stopwatch = 0f;

		while (stopwatch < SpeedUpSlowDownTime)
		{
			stopwatch += Time.deltaTime;

			// Ramps linearly to zero over SpeedUpSlowDownTime; the last frame can push the
			// fraction past 1, which Lerp clamps.
			Speed = Mathf.Lerp(originalSpeed, 0f, (stopwatch / SpeedUpSlowDownTime));

			yield return null;
		}

		OnDeactive.Invoke();

		ShouldRotate = false;
		_isVulnerable = true;
		_enemyEntity.IsInvulnerableOverride = false;

		_entityWeaponSystemManager.ShootOnce();

		yield return new WaitForSeconds(VulnerableDuration);

		ShouldRotate = true;
		_isVulnerable = false;
		_enemyEntity.IsInvulnerableOverride = true;

		OnActivate.Invoke();

		stopwatch = 0f;

		while (stopwatch < SpeedUpSlowDownTime)
		{
			stopwatch += Time.deltaTime;

			Speed = Mathf.Lerp(0f, originalSpeed, (stopwatch / SpeedUpSlowDownTime));

			yield return null;
		}

		// Snaps to the stored speed, because the ramp ends on whatever fraction the last frame
		// reached.
		Speed = originalSpeed;
		_isVulnerableRunning = false;
	}

	public void Deactivate()
	{
		// Ignores requests while a sequence is already running, so windows never stack.
		if (!_isVulnerable && !_isVulnerableRunning)
			StartCoroutine(Vulnerable());
	}
}
