/*
 * Keeps a three-way activation state (playing, stopped or deactivated) that subclasses extend to
 * switch their renderers. IsDeactivated is true only in the deactivated state.
 */
using UnityEngine;

public class RendererActivator : MonoBehaviour 
{
	public RAStateType CurrentState;

	public bool IsDeactivated
	{
		get
		{
			return CurrentState == RAStateType.Deactivated;
		}
	}

	public virtual void Activate()
	{
		CurrentState = RAStateType.ActivatedPlaying;
	}

	public virtual void Stop()
	{
		CurrentState = RAStateType.ActivatedStopped;
	}

	public virtual void Deactivate()
	{
		CurrentState = RAStateType.Deactivated;
	}
}
