/*
 * Default condition asset that always reports satisfied and has empty setup hooks.
 */
using UnityEngine;

public class AchievementActivationCondition : ScriptableObject {

	
	public virtual bool IsSatisfied() {
		return true;
	}
	
	public virtual void Setup() {
		
	}
	
	public virtual void Unsetup() {
		
	}
}
