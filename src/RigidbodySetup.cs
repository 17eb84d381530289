/*
 * Launches each spawned Rigidbody2D in a random direction, with a speed drawn from SpeedRange and
 * a signed spin from AngularSpeedRange. It can also bounce the body on collisions while holding
 * its speed at the launch value.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class RigidbodySetup : PoolSpawnedMonoBehaviour
{
	public Vector2 SpeedRange;
	public Vector2 AngularSpeedRange;
	public bool BounceOnCollision;

	public bool UseRelativeVelocityBounce = true;
	public bool KeepOriginalSpeedOnCollision = true;

	private float _originalVelocityMagnitude;

	private Rigidbody2D _rb;

	[Header("Debug Only")]
	public float RBVel;

	protected override void OnFirstEnable()
	{
		base.OnFirstEnable();
		_rb = GetComponent<Rigidbody2D>();
	}

	protected override void OnSpawnEnable()
	{
		base.OnSpawnEnable();
		float speed = SpeedRange.Random();
		Vector2 velocity = Random.insideUnitCircle.normalized * speed;
		float angularSpeed = AngularSpeedRange.RandomSignedAmount();
		_rb.velocity = velocity;
		_rb.angularVelocity = angularSpeed;
		if (KeepOriginalSpeedOnCollision)
		{
			_originalVelocityMagnitude = speed;
		}
		RBVel = _rb.velocity.magnitude;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (!BounceOnCollision)
		{
			return;
		}
		Vector2 normal = collision.contacts[0].normal;
		if (UseRelativeVelocityBounce)
		{
			// Reflects the relative velocity off the first contact normal and rescales it to the
			// launch speed.
			_rb.velocity = Vector2.Reflect(collision.relativeVelocity, normal).normalized * _originalVelocityMagnitude;
			return;
		}
		Vector2 velocity = _rb.velocity;
		// Reflects only when moving into the surface, shown by a negative dot product with the
		// normal.
		if (Vector2.Dot(velocity.normalized, normal) < 0f)
		{
			velocity = Vector2.Reflect(velocity, normal);
			_rb.velocity = velocity;
		}
		if (KeepOriginalSpeedOnCollision)
		{
			StartCoroutine("NextFixedUpdate");
		}
	}

	private IEnumerator NextFixedUpdate()
	{
		// Two physics steps after the contact, the velocity keeps its direction but is rescaled to
		// the launch speed.
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		_rb.velocity = _rb.velocity.normalized * _originalVelocityMagnitude;
		RBVel = _rb.velocity.magnitude;
	}
}
