/*
 * Per-player run counters: distance, boost and ability uses, deaths, damage and revives.
 */
using UnityEngine;

public enum PlayerRunStatisticType {
	DistanceTravelled,
	BoostsUsageCount,
	AbilityUsageCount,
	DeathCount,
	DamageTaken,
	DamageDealt,
	DamageHealed,
	DidReviveCount,
	WasRevivedCount,
}
