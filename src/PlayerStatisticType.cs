/*
 * Per-player ship statistics: time spent in a ship and runs in it.
 */
using UnityEngine;

public enum PlayerStatisticType {
	TimeSpentInShip,
	RunsInShipCount,
}
