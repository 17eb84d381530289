/*
 * Maps game events onto analytics calls. Each method forwards to AnalyticsManager with a fixed
 * event type and data pairs keyed by DataKey values. The two component reports are the exception:
 * they pass caller-built pairs with string keys through the raw reporting path. StartSession and
 * EndSession open and close a session, and the other methods each send one event built from their
 * arguments.
 */
using System.Collections.Generic;
using Belvaren.Analytics;

public static class LastEncounterAnalyticsManager
{
    public static void StartSession(string overrideSessionID = null)
    {
        // The optional ID is passed on unchanged, so a null argument leaves the session ID up to
        // CreateSession.
        AnalyticsManager.CreateSession(overrideSessionID);
    }

    public static void EndSession(SessionEndReasons reason)
    {
        AnalyticsManager.EndSession(reason);
    }

    public static void EnterLobby(int playerCount)
    {
        AnalyticsManager.ReportEvent(AnalyticsEventType.EnterLobby, 
            new KeyValuePair<DataKey, object>(DataKey.PlayerCount, playerCount));
    }

    public static void WeaponPartResearched(string componentID, bool isResearch)
    {
        // One method covers two event types. isResearch true reports a research event and false
        // reports an upgrade, both with the part ID under the same key.
        AnalyticsManager.ReportEvent(isResearch ? AnalyticsEventType.ComponentResearch : AnalyticsEventType.UpgradeWeaponPart, 
            new KeyValuePair<DataKey, object>(DataKey.WeaponPartID, componentID));
    }

    public static void StartRun(int runCount, int runSeed, int activePlayerCount)
    {
        // Sends the run number, seed and active player count as three separate pairs in one event.
        AnalyticsManager.ReportEvent(AnalyticsEventType.EnterRun,
            new KeyValuePair<DataKey, object>(DataKey.RunNumber, runCount),
            new KeyValuePair<DataKey, object>(DataKey.RunSeed, runSeed),
            new KeyValuePair<DataKey, object>(DataKey.PlayerCount, activePlayerCount));
    }

    public static void NewPlayer(int playerID, string shipID, string pilotID)
    {
        AnalyticsManager.ReportEvent(AnalyticsEventType.NewPlayer, 
            new KeyValuePair<DataKey, object>(DataKey.PlayerID, playerID), 
            new KeyValuePair<DataKey, object>(DataKey.ShipID, shipID), 
            new KeyValuePair<DataKey, object>(DataKey.PilotID, pilotID));
    }

    public static void EnterBiome(string biomeID, int seed)
    {
        AnalyticsManager.ReportEvent(AnalyticsEventType.EnterBiome,
            new KeyValuePair<DataKey, object>(DataKey.BiomeID, biomeID));
    }

    public static void EnterCell(float avgHealth, string sceneName, bool firstVisit)
    {
        // Reported under the situation event type, with the scene name, a first-visit flag and the
        // average health as pairs.
        AnalyticsManager.ReportEvent(AnalyticsEventType.EnterSituation,
            new KeyValuePair<DataKey, object>(DataKey.Situation, sceneName),
            new KeyValuePair<DataKey, object>(DataKey.FirstVisit, firstVisit),
            new KeyValuePair<DataKey, object>(DataKey.PlayerHealth, avgHealth));
    }

    public static void PlayerDown(string sceneName)
    {
        AnalyticsManager.ReportEvent(AnalyticsEventType.PlayerDown,
            new KeyValuePair<DataKey, object>(DataKey.Situation, sceneName));
    }

    public static void ReportComponentDamageData(KeyValuePair<string, object>[] report)
    {
        // Raw reports use the event type's enum name as the event name and keep the caller's
        // string keys instead of DataKey values.
        AnalyticsManager.ReportEventRaw(AnalyticsEventType.ComponentDamageReport.ToString(), report);
    }

    public static void ReportComponentTimeData(KeyValuePair<string, object>[] report)
    {
        AnalyticsManager.ReportEventRaw(AnalyticsEventType.ComponentTimeReport.ToString(), report);
    }

    public static void EndRun(RunManager.RunResult result)
    {
        // The run result is sent as its enum name string under the game-over reason key.
        AnalyticsManager.ReportEvent(AnalyticsEventType.GameOver, 
            new KeyValuePair<DataKey, object>(DataKey.GameOverReason, result.ToString()));
    }
}
