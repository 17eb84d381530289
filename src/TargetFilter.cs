/*
 * Prunes AvailableTargets in place, keeping only targets that pass CheckFilter. When
 * FilterDuplicates is set, it keeps only the first copy of each. It always succeeds.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public abstract class TargetFilter : Conditional {
	public SharedTargetInterface Target;
	public SharedTargetInterfaceList AvailableTargets;
	
	public bool AcceptNonEntity;
	public bool AcceptDisabled;
	public bool AcceptHidden;
	public bool AcceptInvulnerable = true;
	public float TimeToKeepTargetInterface = 3f;
	protected float _lastTimeTargetLost = 0f;
	public bool FilterDuplicates;

	public override TaskStatus OnUpdate() {
		var availableTargets = this.AvailableTargets.Value;

		// Walking backwards keeps indices valid across RemoveAt. A later duplicate is dropped
		// because IndexOf finds the earlier copy first; for example, [A,B,A] becomes [A,B].
		for (int i = availableTargets.Count - 1; i >= 0; i--) {
			var availableTarget = availableTargets[i];
			if (!CheckFilter(availableTarget) || (FilterDuplicates && availableTargets.IndexOf(availableTarget) != i)) {
				availableTargets.RemoveAt(i);
			}
		}

		return TaskStatus.Success;
	}

	protected bool CheckReverseFilter(TargetInterface targetInterface) {
		return !CheckFilter(targetInterface);
	}

	protected bool CheckFilter(TargetInterface targetInterface) {
		// Null always fails, and AcceptNonEntity accepts any non-null target before the active
		// check. Otherwise the target must be active and be an entity that meets the invulnerable,
		// alive and hidden flags.
		bool isTarget = targetInterface != null;
		if (isTarget) {
			if (AcceptNonEntity) {
				return true;
			}

			if (!targetInterface.gameObject.activeInHierarchy) {
				return false;
			}

			if (targetInterface.AsEntityInterface != null) {
				bool invulnerabilityCondition = (AcceptInvulnerable || !targetInterface.AsEntityInterface.IsInvulnerable);

				if (invulnerabilityCondition) {
					bool disabledCondition = (AcceptDisabled || (targetInterface.AsEntityInterface.IsAlive));
					if (disabledCondition) {
						bool isHiddenCondition = (AcceptHidden || !targetInterface.AsEntityInterface.IsHidden);
						if (isHiddenCondition) {
							return true;
						} 
					}
				}
			}
		}

		return false;
	}

	public override void OnReset() {
		base.OnReset();

		this.Target.Value = null;
	}
}
