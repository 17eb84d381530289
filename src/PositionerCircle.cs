/*
 * Places prefabs around this transform inside a ring bounded by RadiusRange and by an angle range,
 * and returns spawn data for them. GetSpawnObjectData takes candidate points from one of the two
 * GetPositions overloads and picks a random prefab for each point. It scales the prefab, and when
 * cast checks are on it jitters the point and tests it against 2D colliders and against circles
 * already accepted in the same pass. It then builds a z rotation for the point. GetPositions(out
 * rotations) also returns the direction angle of each point, while the other overload drops points
 * that overlap colliders.
 */
using System.Collections.Generic;
using UnityEngine;

public class PositionerCircle : PositionerAbstract, IDrawGizmoControl
{
	[Header("Custom Positioning For This Generator")]
	public CircleSpaceGenerationType GenerationType;
	public bool AddLocalRotationToAngleRange = false;
	public bool EnsureZSeparation = false;
	public float RotationOffsetScalar = 0.0f;
	public bool InheritParentRotation = false;

	[Header("Count Parameters")]
	public Vector2Int PositionCountRange = new Vector2Int(5, 5);
	public Vector2 RadiusRange = new Vector2(0.0f, 5.0f);
	/// <summary>
	/// In AngleRandom, each item's angle in degrees is drawn from this range. In
	/// AngleRandomRangeOffset, it is the step added between consecutive items.
	/// </summary>
	public Vector2 AngleRange = new Vector2(50.0f, 70.0f);
	/// <summary>
	/// Used only by AngleUniformSampling: one offset is drawn per call, and a per-item jitter from
	/// the next range is added to the even spacing.
	/// </summary>
	public Vector2 UniformSamplingInitialAngleOffset = new Vector2(0.0f, 0.0f);
	public Vector2 UniformSamplingAngleRange = new Vector2(0.0f, 0.0f);

	[Header("Transform Properties")]
	public Vector2 ScaleRange = new Vector2(1.0f, 1.0f);
	public Vector2 ZPositionRange = new Vector2(0.0f, 0.0f);
	public float MinimumZSeparation = 0.1f;
	public Vector2 RotationRange = new Vector2(0.0f, 360.0f);

	/// <summary>
	/// When non-zero, each point moves by a random unit-circle vector scaled by a length drawn from
	/// this range.
	/// </summary>
	public Vector2 AdditionalPositionOffsetRange = Vector2.zero;

	[Header("Rotation Properties")]
	public bool RotateTowardsSpawnDirection = true;
	/// <summary>
	/// When true, the direction angles from GetPositions(out) are added to each rotation. When
	/// false, the collider-checking overload supplies the points instead.
	/// </summary>
	public bool PreCalculateRotation = false;

	[Header("Cast Check Settings - Extended - TODO: MODULE")]
	public float CastCheckExtraCircleRadius;
	/// <summary>
	/// Number of attempts per point in GetSpawnObjectData. In GetPositions(int) it is instead a
	/// single retry budget shared by all points.
	/// </summary>
	public int MaxCastAttempts = 1;

	[Header("Gizmo Properties")]
	public bool AlwaysDrawGizmos;
	public bool DrawGizmosSelected = true;
	public Color GizmoColorArea = Color.green;
	public Color GizmoColorPositionOffset = Color.yellow;

	public override List<PoolSpawnObjectData> GetSpawnObjectData(List<GameObject> prefabs)
	{
		prefabs = PreCheckList(prefabs);
		// A null result means no usable prefabs; returning an empty list still lets the caller
		// build a group.
		if (prefabs == null) { return new List<PoolSpawnObjectData>(); }

		// Misc.
		Vector3 parentPosition = MyTransform.position;
		float parentRotationEuler = MyTransform.rotation.eulerAngles.z;

		// Precalculate rotation data
		List<float> precalculatedRotations = new List<float>();
		// Without precalculation, this overload has already dropped points that overlap colliders
		// on LayerMask within DefaultCastRadius.
		List<Vector3> precalculatedPositions = PreCalculateRotation ? GetPositions(out precalculatedRotations) : GetPositions();

		// Cast check support
		bool oldQueriesHitTriggers = Physics2D.queriesHitTriggers;
		// The previous global value was saved above so it can be restored after the loop. Setting
		// it makes OverlapCircle also report trigger colliders.
		if (ShouldCheckTriggers) { Physics2D.queriesHitTriggers = true; }

		// Final data - return this
		List<PoolSpawnObjectData> dataList = new List<PoolSpawnObjectData>();
		for (int i = 0; i < precalculatedPositions.Count; i++)
		{
			bool isValid = false;
			int castAttempt = 0;

			// Select prefab
			GameObject prefab = prefabs[Random.Range(0, prefabs.Count)];
			CurrentLayerMask = LayerMask;
			if (UsePrefabLayerMask && prefab != null)
			{
				// GetLayerCollisionMask gives the layers that the prefab's layer collides with, so
				// overlap checks match what the spawned object would hit. CastForOtherObjects
				// reads CurrentLayerMask, so it must be set before the cast loop below.
				CurrentLayerMask = (LayerMask)Physics2D.GetLayerCollisionMask(prefab.layer);
			}

			// Cast Support
			// Handle custom cast radius for objects
			float castRadius = DefaultCastRadius;
			if (ShouldUseCastCheck)
			{
				// The prefab's own ObjectPreGenerationData radius replaces DefaultCastRadius only
				// when cast checks are on.
				ObjectPreGenerationData objectPreGenerationData = prefab.GetComponent<ObjectPreGenerationData>();
				if (objectPreGenerationData != null && objectPreGenerationData.UseCastRadius)
				{
					castRadius = objectPreGenerationData.CastRadius;
				}
			}

			// Positional data
			Vector3 initialPosition = precalculatedPositions[i];
			// Get multiplier first since we need to scale the radius
			float positionMultiplier = ScaleRange.Random();
			// Example: DefaultCastRadius 5 and a drawn multiplier of 0.8 give a cast radius of 4
			// and a scale of 0.8 times the prefab's local scale.
			castRadius *= positionMultiplier;
			Vector3 scaleMultipler = prefab.transform.localScale * positionMultiplier;

			// Check position, find new positions for object until valid option is found
			Vector3 newPosition = initialPosition;
			// The do-while runs at least once, so with cast checks off the point is accepted on
			// the first pass. With cast checks on, it tries up to MaxCastAttempts jittered spots.
			do
			{
				// Extra cast options
				if (ShouldUseCastCheck)
				{
					// Each attempt jitters from the original point, not from the previous
					// attempt's spot.
					newPosition = initialPosition + Vector2Extension.InsideUnitCircle2D(CastCheckExtraCircleRadius);
					isValid = !CastForOtherObjects(newPosition, castRadius);

					// Post unity 2D Physics cast check, checks the implicit list, since this is the first time spawning, few if any implicit spawns will exist
					// but this extension supports multiple circle set spawning, since one call will make this list clear after, this works fine.
					if (isValid)
					{
						Vector3 implicitCastCheckVars = new Vector3(newPosition.x, newPosition.y, castRadius);
						// Tests against circles accepted earlier in this call; those items have no
						// colliders yet, so this keeps new items from overlapping one another.
						isValid = (isValid && !ImplicitCircleList.CircleCastImplicit2D(implicitCastCheckVars));
						if (isValid)
						{
							// Add to the list locally, cleared after the spawning has finished
							ImplicitCircleList.Add(implicitCastCheckVars);
						}
					}
				}
				else
				{
					isValid = true;
				}

				castAttempt++;
			} while (castAttempt < MaxCastAttempts && !isValid);

			// A point whose attempts all failed is dropped, so the result can hold fewer entries
			// than the position list. The rotation is a drawn base angle plus
			// RotationOffsetScalar, plus optionally the parent's z angle, the angle toward the
			// parent and the precalculated angle.
			if (isValid)
			{
				// Once the position has been validated, use it
				initialPosition = newPosition;

				// Rotation data
				float rotationAngle = RotationRange.Random() + RotationOffsetScalar;

				// Handle any extra rotation needs. This typically allows the provided prefab to face the parent outward 
				if (InheritParentRotation)
				{
					rotationAngle += parentRotationEuler;
				}

				// If the serialized boolean is true, rotate the spawning objects to face the parent position
				if (parentPosition != initialPosition && RotateTowardsSpawnDirection)
				{
					// Skipped when the point equals the parent position, because a zero vector has
					// no direction angle.
					Vector3 relativeDirection = parentPosition - initialPosition;
					rotationAngle += relativeDirection.ToAngleDegrees();
				}

				// If we have a precalculated rotation, apply it.
				if (PreCalculateRotation)
				{
					// Relies on the rotations list staying aligned with the positions list by
					// index i.
					rotationAngle += precalculatedRotations[i];
				}

				// Generate the quaternion from the provided angle.
				Quaternion rotationQuat = Quaternion.Euler(0, 0, rotationAngle);

				// All calculations are done, add the data to the list.
				dataList.Add(new PoolSpawnObjectData(prefab, initialPosition, rotationQuat, scaleMultipler));
			}
		}

		// Erase our implicit list
		ImplicitCircleList.Clear();

		// Spawning has finished, but we changed the cast hit trigger property. Reset it to what it was before!
		if (ShouldCheckTriggers)
		{
			Physics2D.queriesHitTriggers = oldQueriesHitTriggers;
		}

		return dataList;
	}

	/// <summary>
	/// Returns true when a collider on CurrentLayerMask overlaps a circle of the given radius at
	/// origin; a negative radius falls back to DefaultCastRadius. With cast checks off it reports
	/// no hit, so every point passes.
	/// </summary>
	public bool CastForOtherObjects(Vector2 origin, float radiusOverride = -1.0f)
	{
		if (!ShouldUseCastCheck) { return false; }

		if (radiusOverride < 0.0f)
		{
			radiusOverride = DefaultCastRadius;
		}

		Collider2D hitCollider = Physics2D.OverlapCircle(origin, radiusOverride, CurrentLayerMask);
		if (hitCollider == null)
		{
			return false;
		}

		return true;
	}

	private void OnDrawGizmos()
	{
		if (AlwaysDrawGizmos)
		{
			DrawGizmos();
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (DrawGizmosSelected)
		{
			DrawGizmos();
		}
	}

	/// <summary>
	/// Draws the inner and outer radius circles and the filled arc of AngleRange, turned by the
	/// transform's z angle when AddLocalRotationToAngleRange is set. It also draws the jitter
	/// circle at RadiusRange.Middle() along x, the offset-range circles and a z-range line. Drawing
	/// happens only when CanDrawGizmos returns true.
	/// </summary>
	private void DrawGizmos()
	{
		if (!CanDrawGizmos()) return;

		GizmoUtilities.DrawCircle(transform.position, RadiusRange.x, GizmoColorArea);
		GizmoUtilities.DrawCircle(transform.position, RadiusRange.y, GizmoColorArea);

		Vector2 localAngleRange = AngleRange;
		if (AddLocalRotationToAngleRange)
		{
			localAngleRange += transform.rotation.eulerAngles.z * Vector2.one;
		}

		GizmoUtilities.DrawArcFill(transform.position, localAngleRange.x, localAngleRange.y, GizmoColorArea, RadiusRange.x, RadiusRange.y);

		// Center cast-check circle
		GizmoUtilities.DrawCircle(transform.position + Vector3.right * RadiusRange.Middle(), CastCheckExtraCircleRadius, Color.white);

		// Position direction indicator
		GizmoUtilities.DrawCircle(transform.position + RadiusRange.x * Vector3.right, AdditionalPositionOffsetRange.x, GizmoColorPositionOffset);
		GizmoUtilities.DrawCircle(transform.position + RadiusRange.x * Vector3.right, AdditionalPositionOffsetRange.y, GizmoColorPositionOffset);

		if (ZPositionRange != Vector2.zero)
		{
			Gizmos.color = GizmoColorArea;
			Gizmos.DrawLine(transform.position + Vector3.forward * ZPositionRange.x, transform.position + Vector3.forward * ZPositionRange.y);
		}
	}

	/// <summary>
	/// Places points the same way as the other overload but without collider checks, and records
	/// each point's direction angle in rotations at the same index.
	/// </summary>
	public List<Vector3> GetPositions(out List<float> rotations, int itemCount = -1)
	{
		rotations = new List<float>();
		CurrentLayerMask = LayerMask;

		// Check Count
		if (itemCount <= 0)
		{
			// A count of zero or less means one is drawn from PositionCountRange.
			itemCount = PositionCountRange.Random();
		}

		// Misc.
		Vector3 parentPosition = MyTransform.position;
		// Angles include the transform's z rotation only when AddLocalRotationToAngleRange is set,
		// so the ring turns with the object.
		float parentRotationEuler = AddLocalRotationToAngleRange ? MyTransform.rotation.eulerAngles.z : 0;

		// Final result
		List<Vector3> positionList = new List<Vector3>();

		if (GenerationType == CircleSpaceGenerationType.AngleRandom)
		{
			for (int i = 0; i < itemCount; i++)
			{
				Vector3 localDirection = Vector2Extension.AngleDegreesToNormalizedVector3(AngleRange.Random() + parentRotationEuler);

				Vector3 position = parentPosition + localDirection * RadiusRange.Random();
				positionList.Add(position);
				rotations.Add(localDirection.ToAngleDegrees());
			}
		}
		else if (GenerationType == CircleSpaceGenerationType.AngleRandomRangeOffset)
		{
			float initialAngleOffset = 0.0f;

			for (int i = 0; i < itemCount; i++)
			{
				Vector3 localDirection = Vector2Extension.AngleDegreesToNormalizedVector3(initialAngleOffset);
				Vector3 position = parentPosition + localDirection * RadiusRange.Random();
				positionList.Add(position);
				rotations.Add(initialAngleOffset);

				// The first item sits at angle 0, and each later item adds a step drawn from
				// AngleRange plus the parent angle. Example: with AngleRange (60, 60) and no
				// parent rotation, the angles are 0, 60, 120, 180.
				initialAngleOffset += AngleRange.Random() + parentRotationEuler;
			}
		}
		else if (GenerationType == CircleSpaceGenerationType.AngleUniformSampling)
		{
			float initialAngleOffset = UniformSamplingInitialAngleOffset.Random();
			for (int i = 0; i < itemCount; i++)
			{
				// Even spacing: with 4 items and both uniform-sampling ranges at zero, the angles
				// are 0, 90, 180 and 270. The float literal keeps the division from truncating.
				float direction = (360.0f * i / itemCount) + initialAngleOffset + UniformSamplingAngleRange.Random();
				Vector3 localDirection = Vector2Extension.AngleDegreesToNormalizedVector3(direction);

				Vector3 position = parentPosition + localDirection * (RadiusRange.Random());
				positionList.Add(position);
				rotations.Add(direction);
			}
		}

		/// Position offset section - adds some extra offset after the positions have been calculated
		if (AdditionalPositionOffsetRange != Vector2.zero)
		{
			for (int i = 0; i < positionList.Count; i++)
			{
				// This offset is applied after the rotations were recorded, so rotations still
				// describe the direction of the point before the offset.
				positionList[i] = positionList[i] + (Vector3)Random.insideUnitCircle * AdditionalPositionOffsetRange.Random();
			}
		}

		PositionerUtilities.PostProcessPositionsZ(gameObject, ZPositionRange, EnsureZSeparation, MinimumZSeparation, ref positionList);

		return positionList;
	}

	public override List<Vector3> GetPositions(int itemCount = -1)
	{
		CurrentLayerMask = LayerMask;

		// Check Count
		if (itemCount <= 0)
		{
			itemCount = PositionCountRange.Random();
		}

		// Misc.
		Vector3 parentPosition = MyTransform.position;
		float parentRotationEuler = AddLocalRotationToAngleRange ? MyTransform.rotation.eulerAngles.z : 0;

		// One budget covers the whole call. Each rejected point spends one, and once the budget
		// reaches zero, later rejected slots are skipped, so fewer than itemCount positions can
		// come back.
		int tempMaxCastAttempts = MaxCastAttempts;
		// Final result
		List<Vector3> positionList = new List<Vector3>(itemCount);

		if (GenerationType == CircleSpaceGenerationType.AngleRandom)
		{
			for (int i = 0; i < itemCount; i++)
			{
				Vector3 localDirection = Vector2Extension.AngleDegreesToNormalizedVector3(AngleRange.Random() + parentRotationEuler);

				Vector3 position = parentPosition + localDirection * (RadiusRange.Random());
				// Uses DefaultCastRadius and CurrentLayerMask, which was just reset to LayerMask.
				if (!CastForOtherObjects(position))
				{
					positionList.Add(position);
				}
				else
				{
					tempMaxCastAttempts--;
					if (tempMaxCastAttempts <= 0)
					{
						continue;
					}
					else
					{
						// Decrementing i retries the same slot with a newly drawn angle and
						// radius.
						i--;
					}
				}
			}
		}
		else if (GenerationType == CircleSpaceGenerationType.AngleRandomRangeOffset)
		{
			float initialAngleOffset = 0.0f;

			for (int i = 0; i < itemCount; i++)
			{
				Vector3 localDirection = Vector2Extension.AngleDegreesToNormalizedVector3(initialAngleOffset);

				Vector3 position = parentPosition + localDirection * (RadiusRange.Random());
				if (!CastForOtherObjects(position))
				{
					positionList.Add(position);
				}
				else
				{
					tempMaxCastAttempts--;
					if (tempMaxCastAttempts <= 0)
					{
						continue;
					}
					else
					{
						i--;
					}
				}

				// This step also runs after a retry, so a retried slot gets a new angle. A skipped
				// slot exits through continue and leaves the angle unchanged.
				initialAngleOffset += AngleRange.Random() + parentRotationEuler;
			}
		}
		else if (GenerationType == CircleSpaceGenerationType.AngleUniformSampling)
		{
			float initialAngleOffset = UniformSamplingInitialAngleOffset.Random();
			for (int i = 0; i < itemCount; i++)
			{
				// A retried slot keeps the same evenly spaced base angle but draws a new jitter
				// and radius.
				float direction = (360.0f * i / itemCount) + initialAngleOffset + UniformSamplingAngleRange.Random();
				Vector3 localDirection = Vector2Extension.AngleDegreesToNormalizedVector3(direction);

				Vector3 position = parentPosition + localDirection * (RadiusRange.Random());
				if (!CastForOtherObjects(position))
				{
					positionList.Add(position);
				}
				else
				{
					tempMaxCastAttempts--;
					if (tempMaxCastAttempts <= 0)
					{
						continue;
					}
					else
					{
						i--;
					}
				}
			}
		}

		/// Position offset section - adds some extra offset after the positions have been calculated
		if (AdditionalPositionOffsetRange != Vector2.zero)
		{
			for (int i = 0; i < positionList.Count; i++)
			{
				positionList[i] = positionList[i] + (Vector3)Random.insideUnitCircle * AdditionalPositionOffsetRange.Random();
			}
		}

		PositionerUtilities.PostProcessPositionsZ(gameObject, ZPositionRange, EnsureZSeparation, MinimumZSeparation, ref positionList);

		return positionList;
	}

	public bool CanDrawGizmos()
	{
		return false;
	}
}
