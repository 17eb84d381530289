/*
 * Activation for line renderers that enables or disables every listed LineRenderer. Stop only
 * records the state and leaves the lines visible.
 */
using System.Collections.Generic;

using UnityEngine;

public class RendererActivatorLineRenderer : RendererActivator
{
	public List<LineRenderer> Systems = new List<LineRenderer>();

	/// <summary>
	/// Replaces the list with every LineRenderer on this object and its children, inactive ones
	/// included; until this is called, the list is whatever was assigned.
	/// </summary>
	public void CacheSystems()
	{
		GetComponentsInChildren(true, Systems);
	}

	public override void Activate()
	{
		base.Activate();

		for (int i = 0; i < Systems.Count; i++)
		{
			Systems[i].enabled = true;
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();

		for (int i = 0; i < Systems.Count; i++)
		{
			Systems[i].enabled = false;
		}
	}

	public override void Stop()
	{
		base.Stop();
	}
}
