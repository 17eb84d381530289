/*
 * Names the sixteen analytics event kinds, from session start and run or biome entry through
 * component reports to session end; values are implicit, so each int follows declaration order.
 */
using UnityEngine;

namespace Belvaren.Analytics {
	public enum AnalyticsEventType
	{
		SessionStart, EnterLobby, EnterRun, EnterBiome, EnterSituation, PlayerDown, ItemAcquired, PickupAcquired, 
		GameOver, SessionEnd, NewPlayer, ComponentResearch, ComponentFind, ComponentDamageReport, ComponentTimeReport, UpgradeWeaponPart
	}
}
