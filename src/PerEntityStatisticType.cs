/*
 * Per-entity statistics: kill count, damage done and damage received.
 */
using UnityEngine;

public enum PerEntityStatisticType {
	KilledCount,
	DamageDone,
	DamageRecieved,
}
