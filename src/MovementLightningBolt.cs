/*
 * Makes straight 2D movement zig-zag: after each random interval from MinMaxChangeDirectionTime,
 * the velocity turns by a random signed angle from MinMaxAngleChange and keeps its speed. With
 * UseGlobalLimit, the heading is clamped to within ConeLimitAngle of the direction the object
 * faced on enable. Otherwise, a positive ConeLimitAngle keeps the position inside a cone that
 * opens from the start point, and the object steers back whenever it strays out.
 */
using UnityEngine;

public class MovementLightningBolt : Movement2DStraight
{
	float _currentDirectionTime;

	Vector2 _startPosition;

	float _startRightAngleDegrees;

	[Header("Movement Lightning Bolt")]
	public Vector2 MinMaxChangeDirectionTime = new Vector2(0.5f, 1f);
	public Vector2 MinMaxAngleChange = new Vector2(0f, 30f);
	public float ConeLimitAngle = -1f;

	public bool UseGlobalLimit;

	protected override void OnEnable()
	{
		base.OnEnable();
		_startPosition = Transform.position;
		_startRightAngleDegrees = Transform.right.ToAngleDegrees();
		_currentDirectionTime = Random.Range(MinMaxChangeDirectionTime.x, MinMaxChangeDirectionTime.y);
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		_currentDirectionTime -= Time.fixedDeltaTime;
		if (_currentDirectionTime <= 0f)
		{
			// Adding rather than assigning carries any overshoot into the next interval.
			_currentDirectionTime += Random.Range(MinMaxChangeDirectionTime.x, MinMaxChangeDirectionTime.y);
			float headingDegrees = _lastFrameVelocity.ToAngleDegrees();
			if (UseGlobalLimit)
			{
				float angleChange = MinMaxAngleChange.RandomSignedAmount();
				// Heading offset from the start direction, wrapped once into -180..180 and then
				// clamped. Example: start 0, heading 20 and a change of 25 give 45, which a cone
				// of 30 clamps to 30.
				float offsetDegrees = headingDegrees + angleChange - _startRightAngleDegrees;
				if (offsetDegrees > 180f)
				{
					offsetDegrees -= 360f;
				}
				else if (offsetDegrees < -180f)
				{
					offsetDegrees += 360f;
				}
				headingDegrees = Mathf.Clamp(offsetDegrees, 0f - ConeLimitAngle, ConeLimitAngle) + _startRightAngleDegrees;
				_lastFrameVelocity = _lastFrameVelocity.magnitude * headingDegrees.AngleDegreesToNormalizedVector2();
			}
			else
			{
				bool outsideCone = false;
				float turnSign = 0f;
				if (ConeLimitAngle > 0f)
				{
					float relativeAngle = GetRelativeAngle();
					if (Mathf.Abs(relativeAngle) > ConeLimitAngle)
					{
						outsideCone = true;
						// Outside the cone the turn is forced toward the start axis: a positive
						// relative angle gets a negative turn, and the reverse.
						turnSign = ((!(relativeAngle > 0f)) ? 1 : (-1));
					}
				}
				float turnAngle = MinMaxAngleChange.RandomSignedAmount();
				if (outsideCone)
				{
					turnAngle = Mathf.Abs(turnAngle) * turnSign;
				}
				headingDegrees += turnAngle;
				_lastFrameVelocity = _lastFrameVelocity.magnitude * headingDegrees.AngleDegreesToNormalizedVector2();
			}
			_rigidbody.velocity = _lastFrameVelocity;
		}
		else
		{
			if (!(ConeLimitAngle > 0f) || UseGlobalLimit)
			{
				return;
			}
			float relativeAngle2 = GetRelativeAngle();
			if (Mathf.Abs(relativeAngle2) > ConeLimitAngle)
			{
				// Between turns, a position outside the cone sets the heading to the start angle
				// minus the relative angle, the mirror across the start axis; with start 0 and
				// relative 40 the new heading is -40.
				_lastFrameVelocity = _lastFrameVelocity.magnitude * (_startRightAngleDegrees - relativeAngle2).AngleDegreesToNormalizedVector2();
				_rigidbody.velocity = _lastFrameVelocity;
			}
		}
	}

	private float GetRelativeAngle()
	{
		// Angle of the displacement from the start point, relative to the start direction, wrapped
		// to -180..180. Example: start 350 and displacement at 10 give -340, which Repeat maps to
		// 20.
		Vector2 to = Transform.position;
		float relativeAngle = (to - _startPosition).ToAngleDegrees();
		relativeAngle -= _startRightAngleDegrees;
		relativeAngle = Mathf.Repeat(relativeAngle + 360f, 360f);
		if (relativeAngle > 180f)
		{
			relativeAngle -= 360f;
		}
		return relativeAngle;
	}
}
