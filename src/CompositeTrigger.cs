/*
 * An AbstractTrigger subclass that adds no members, so it behaves exactly like the base trigger.
 */
using UnityEngine;
using Belvaren.Systems.TriggerEffect;

public class CompositeTrigger : AbstractTrigger {
	
}
