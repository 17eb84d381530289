/*
 * One-call contract: an effect acts on the GameObject passed to Trigger.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect {
	public interface IEffect {

		void Trigger(GameObject gameObject);
	}
}
