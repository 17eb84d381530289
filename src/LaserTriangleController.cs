using UnityEngine;

/// <summary>
///		This class is used for the movement of the laser triangles around the mini boss.
///	This uses kinematics to achieve its effect and thus is by design, cannot be 
///	affected by physics.
/// </summary>
public class LaserTriangleController : MonoBehaviour
{
	[Header("Movement Properties")]
	public bool ShouldRotate;
	public Transform Center;

	Rigidbody2D _rigidbody2D;

	float _radius;
	float _angle;

	public float Speed = 20.0f;

	void Awake()
	{
		_rigidbody2D = GetComponent<Rigidbody2D>();
	}

	/// <summary>
	/// Kinematic orbit. Each step also turns the triangle to face Center.
	/// </summary>
	void FixedUpdate()
	{
		if (ShouldRotate)
		{
			_angle += Speed * Time.fixedDeltaTime;

			float angleFixed = _angle * Mathf.Deg2Rad;
			Vector2 position = new Vector2(Mathf.Cos(angleFixed), Mathf.Sin(angleFixed)) * _radius;

			_rigidbody2D.MovePosition((Vector2)Center.position + position);

			// Calculate the angle between the center and the transform position
			Vector2 direction = Center.position - (Vector3)_rigidbody2D.position;
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

			_rigidbody2D.rotation = angle;
		}
	}

	public void Initalize()
	{
		// Requires Center set and the triangle placed; radius and angle are read from the current
		// offset.
		_radius = Vector3.Distance(Center.position, _rigidbody2D.position);

		// Calculate the angle between the center and the transform position
		float angle = Mathf.Atan2(transform.position.y - Center.position.y, transform.position.x - Center.position.x);
		_angle = 360 + (angle * Mathf.Rad2Deg);
	}
}
