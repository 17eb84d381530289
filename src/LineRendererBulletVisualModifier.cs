/*
 * Visual modifier for beam bullets that passes the beam's lifetime factor to a list of
 * LineRendererLifetimeReceiver components. Initialize sends the current factor once, and after
 * that Update sends it again only when it differs from the last value seen.
 */
using System.Collections.Generic;

using UnityEngine;

public class LineRendererBulletVisualModifier : AbstractBulletVisualModifier
{
	private float _lastBeamLifetimeFactor;

	[Header("Runtime")]
	public BeamBehaviour MyBeam;

	[Header("EditTime")]
	public List<LineRendererLifetimeReceiver> LineRendererLifetimeReceivers = new List<LineRendererLifetimeReceiver>();

	public override void Initialize(AbstractBullet bullet)
	{
		// The explicit cast throws when the bullet is not a BeamBehaviour, so this modifier can
		// only be attached to beams.
		MyBeam = (BeamBehaviour)bullet;
		base.Initialize(bullet);

		// The stored factor is set to zero rather than to the beam's current value, so a non-zero
		// factor is sent again on the first Update.
		_lastBeamLifetimeFactor = 0.0f;
		UpdateModifiers();
	}

	private void Update()
	{
		if (_lastBeamLifetimeFactor != MyBeam.BeamLifetimeFactor)
		{
			_lastBeamLifetimeFactor = MyBeam.BeamLifetimeFactor;
			UpdateModifiers();
		}
	}

	public void UpdateModifiers()
	{
		for (int i = 0; i < LineRendererLifetimeReceivers.Count; i++)
		{
			LineRendererLifetimeReceivers[i].UpdateLifetime(MyBeam.BeamLifetimeFactor);
		}
	}

	public override void Detonate()
	{
	}

	public override void PreDespawn()
	{
		base.PreDespawn();

		// Detonate is empty here, so detonation handling runs only from PreDespawn.
		DetonateHandling();
	}

	public override Vector3 MyBulletPosition()
	{
		return MyBeam.Position;
	}

	public override Vector3 MyKnockbackPosition()
	{
		return MyBeam.MyTransform.position;
	}
}
