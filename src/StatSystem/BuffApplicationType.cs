/*
 * How a buff applies: instantly, ticking over time, or held over time.
 */
using UnityEngine;

namespace StatSystem {
	public enum BuffApplicationType
	{
		Instant,
		TickOverTime,
		HoldOverTime,
	}
}
