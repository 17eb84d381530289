/*
 * Passes one GameObject argument to every effect in a list and then to a serialized UnityEvent.
 * The argument may be null, this object, or any caller-supplied object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect {
	/// <summary>
	/// Base class for all trigger effects
	/// </summary>
	public abstract class AbstractTrigger : PoolSpawnedMonoBehaviour {
		public List<AbstractEffect> Effects;

		[System.Serializable]
		public class TriggerEvent : UnityEngine.Events.UnityEvent<GameObject> {
		}

		public TriggerEvent OnTrigger;

		[ContextMenu("Force Trigger null")]
		public void Trigger()
		{
			Trigger(null);
		}

		public void TriggerWithSelf()
		{
			Trigger(gameObject);
		}

		/// <summary>
		/// Effects run in list order before the event listeners. A null entry only logs a warning
		/// and does not stop the remaining effects.
		/// </summary>
		public virtual void Trigger(GameObject go)
		{
			if (Effects != null) {
				for (int index = 0; index < Effects.Count; index++) {
					if (Effects[index] != null) {
						Effects[index].Trigger(go);
					} else {
						Debug.LogWarning("A nullreference effect was triggered", this);
					}
				}
			}
			if (OnTrigger != null) {
				OnTrigger.Invoke(go);
			}
		}

		protected virtual void OnDestroy()
		{
			OnTrigger.RemoveAllListeners();
			OnTrigger = null;
			Effects.Clear();
		}
	}
}
