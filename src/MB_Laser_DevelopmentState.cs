using UnityEngine;

/// <summary>
///		This class is used to control the logic of the mini boss during its development state.
/// </summary>
public class MB_Laser_DevelopmentState : BossState
{
	[Header("Read-only")]
	[SerializeField]
	float _stateStopwatch;

	MB_Laser_BossStateController mb_Laser_BossStateController;

	public float StateDuration = 5f;
	public float TriangleActivationDelay = 1.5f;
	public float TrianglesSpeed = 50f;

	/// <summary>
	/// Triangles start orbiting now and start firing after TriangleActivationDelay.
	/// </summary>
	public override void StateEnter(BossStateController bossStateController)
	{
		base.StateEnter(bossStateController);

		mb_Laser_BossStateController = bossStateController as MB_Laser_BossStateController;

		// Start rotation for all laser triangles
		foreach (LaserTriangleController triangle in mb_Laser_BossStateController.LaserTriangles)
		{
			triangle.Speed = TrianglesSpeed;
			triangle.ShouldRotate = true;
		}

		// Invoke uses a method name string; renaming ActivateTriangles breaks it silently. A
		// pending call still runs if the state exits first.
		Invoke("ActivateTriangles", TriangleActivationDelay);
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

		foreach (LaserTriangleController triangle in mb_Laser_BossStateController.LaserTriangles)
		{
			triangle.ShouldRotate = false;
			// Without this, triangle weapons would keep firing into the next state.
			triangle.GetComponent<EntityWeaponSystemManager>().ReleaseTrigger();
		}
	}

	void ActivateTriangles()
	{
		// Start firing for all laser triangles
		foreach (LaserTriangleController triangle in mb_Laser_BossStateController.LaserTriangles)
			triangle.GetComponent<EntityWeaponSystemManager>().PressTrigger();
	}
}
