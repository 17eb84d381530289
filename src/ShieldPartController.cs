/*
 * Spins a shield part and fires its weapon on a repeating delay while active, and can glide it to
 * a new position over a set time. Activate sets the flags and starts the fire loop. Deactivate
 * clears the flags and stops every coroutine on this component, including any move in progress.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class ShieldPartController : MonoBehaviour
{
	public bool ShouldRotate;

	bool _isActive;
	Rigidbody2D _rigidbody2D;

	EntityWeaponSystemManager _entityWeaponSystemManager;

	public float ShootDelay = 1.0f;
	public float Speed = 25;

	[SerializeField]
	UnityEvent OnActivate = new UnityEvent();
	[SerializeField]
	UnityEvent OnDeactive = new UnityEvent();

	void Awake()
	{
		_rigidbody2D = GetComponentInChildren<Rigidbody2D>();
		_entityWeaponSystemManager = GetComponent<EntityWeaponSystemManager>();
	}

	void Update()
	{
		if (ShouldRotate)
			_rigidbody2D.MoveRotation(_rigidbody2D.rotation + Speed * Time.fixedDeltaTime);
	}

	IEnumerator RotateAndShoot()
	{
		while (_isActive)
		{
			// Waits before each shot, so the first one comes ShootDelay after activation.
			yield return new WaitForSeconds(ShootDelay);
			_entityWeaponSystemManager.ShootOnce();
		}
	}

	public void Activate()
	{
		_isActive = true;
		ShouldRotate = true;

		StartCoroutine(RotateAndShoot());

		OnActivate.Invoke();
	}

	public void Deactivate()
	{
		_isActive = false;
		ShouldRotate = false;

		StopAllCoroutines();

		OnDeactive.Invoke();
	}

	IEnumerator MoveToPositionCoroutine(Vector3 newPosition, float time)
	{
		Vector3 origin = _rigidbody2D.position;
		float stopwatch = 0f;

		while (stopwatch < time)
		{
			stopwatch += Time.deltaTime;

			// Fraction of the move; with time 0.5 and 0.1 s elapsed, the part is 20% of the way
			// there.
			_rigidbody2D.MovePosition(Vector3.Lerp(origin, newPosition, stopwatch / time));

			yield return null;
		}

		// Ends exactly on the target whatever fraction the last frame reached.
		_rigidbody2D.MovePosition(newPosition);
	}

	public void MoveToPosition(Vector3 newPosition, float time)
	{
		StartCoroutine(MoveToPositionCoroutine(newPosition, time));
	}
}
