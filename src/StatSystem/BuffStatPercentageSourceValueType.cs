/*
 * Buff amount source: an absolute amount, or percentage of base, final or current value.
 */
using UnityEngine;

namespace StatSystem {
	public enum BuffStatPercentageSourceValueType {
		AbsoluteAmount,
		PercentageOfBaseValue,
		PercentageOfFinalValue,
        PercentageOfCurrentValue,
	}
}
