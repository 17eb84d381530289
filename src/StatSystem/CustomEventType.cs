/*
 * Stat system custom events: boost, shield break, shield started charging.
 */
using UnityEngine;

namespace StatSystem {
	public enum CustomEventType {
		OnBoost, OnShieldBreak, OnShieldStartedCharging
	}
}
