/*
 * Which stat part a buff changes: base, additive modifier, multiplicative modifier, or current.
 */
using UnityEngine;

namespace StatSystem {
	public enum BuffStatTargetValueType {
		BaseValue, ModifierAddValue, ModifierMultiplyValue, CurrentValue
	}
}
