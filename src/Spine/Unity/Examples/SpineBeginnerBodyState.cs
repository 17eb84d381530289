/*
 * Body states for the Spine beginner example: Idle at 0, then Running and Jumping.
 */
using UnityEngine;

namespace Spine.Unity.Examples {
	public enum SpineBeginnerBodyState
	{
		Idle = 0,
		Running,
		Jumping
	}
}
