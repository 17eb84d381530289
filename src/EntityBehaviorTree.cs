/*
 * Behavior tree component driven through explicit calls; its own OnEnable, OnDisable and Start are
 * empty. Cache fills shared variables from the owner and setup data, then saves them as reset
 * values. OnStart re-enables the tree, runs the base Start only on the first call, and starts the
 * behavior when StartWhenEnabled is set. OnStop disables it.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using Belvaren.Systems.TriggerEffect;
using UnityEngine;

public class EntityBehaviorTree : BehaviorTree, IInterfaceInitializable {
	[Serializable]
	public struct EffectGroup {
		public List<AbstractEffect> Effects;
	}
	
	public int WaypointCount;
	public PositionerAbstract WaypointPositioner;

	public List<AbstractEffect> InCacheSetupEffects = new List<AbstractEffect>(); 
	
	[Header("UNUSED?")]
	public List<EffectGroup> EffectGroups = new List<EffectGroup>();

	public string SetupTargetVarName;
	/// <summary>
	/// Very bad, but works for now
	/// </summary>
	public TargetInterface SetupTarget;

	private List<Vector3> _waypoints;

	private bool _firstEnable = true;
	
	private void OnEnable() {
	}

	private void OnDisable() {
	}

	private void Start() {
	}

	public void Cache(TargetInterface ownerInterface) {
		this.SetVariableValue("MyInterface", ownerInterface);
		if (this.SetupTarget != null && this.SetupTargetVarName != null) {
			((SharedTargetInterface)this.GetVariable(this.SetupTargetVarName)).SetValue(this.SetupTarget);
		}

		// Waypoints come from the positioner only when WaypointCount is positive, and go into the
		// "Waypoints" variable.
		if (WaypointCount > 0) {
			_waypoints = WaypointPositioner.GetPositions(WaypointCount);
			
			((SharedVector3List)this.GetVariable("Waypoints")).SetValue(_waypoints);
		}

		InCacheSetupEffects.TriggerAll(gameObject);

		base.SaveResetValues();
	}
	
	public void OnSetup()
	{
	}

	public void OnStart() {
		base.OnEnable();

		if (_firstEnable) {
			base.Start();
			this._firstEnable = false;
		}

		this.OnReset();
		
		if (this.StartWhenEnabled) {
			this.EnableBehavior();
		}
	}

	public void OnStop() {
		base.OnDisable();

		this.DisableBehavior(false);
	}

	public void OnReset() {
	}
}
