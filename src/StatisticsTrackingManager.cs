/*
 * Records gameplay statistics for the current run and merges them into a profile that is saved and
 * loaded through SaveLoadManager. Damage and kill events from EntityDamageReceiver reach the
 * active RunStatistics only while it is tracking. EndRunTracking closes the run, stores it as
 * LastRun, adds it to the summed totals, persists the profile and discards the run. Averages are
 * derived from the sums when the profile loads. The manager is a lazily found or created singleton
 * that survives scene loads.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System.Collections.Generic;

public class StatisticsTrackingManager : MonoBehaviour
{
	private static StatisticsTrackingManager _instance;
	public static StatisticsTrackingManager RawInstance {
		get {
			return _instance;
		}
	}
	/// <summary>
	/// Looks for an existing manager in the scene first. Only when none exists does it instantiate
	/// the prefab at ResourcePath and call Initialize. A manager found in the scene is returned
	/// without Initialize being called from here.
	/// </summary>
	public static StatisticsTrackingManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<StatisticsTrackingManager>();

				//If it is still null, create a new instance.
				if (_instance == null) {
					_instance = ((GameObject)Instantiate(Resources.Load(ResourcePath))).GetComponent<StatisticsTrackingManager>();
					_instance.Initialize();
				}
			}

			if (_instance == null) {
				Debug.LogWarning("Instance is null");
			}

			return _instance;
		}
	}
	//Statistics
	public static string ResourcePath = "StatisticsTrackingManager";

	// persistent data
	public ProfileStatistics CurrentProfile;

	// temporary data while tracking
	public RunStatistics CurrentRun;

	/// <summary>
	/// Subscribes the reporting methods to the global damage and kill events. Creating
	/// ProfileStatistics immediately loads the saved profile.
	/// </summary>
	void Initialize()
	{
		DontDestroyOnLoad(gameObject);
		EntityDamageReceiver.OnAnyEntityDamaged.AddListener(ReportDamageDealt);
		EntityDamageReceiver.OnAnyEntityKilled.AddListener(ReportKill);
		CurrentProfile = new ProfileStatistics();
	}

	/// <summary>
	/// Needs an existing CurrentRun, which StartRunTracking creates.
	/// </summary>
	public void ResumeRunTracking()
	{
		CurrentRun.ResumeTracking();
	}

	/// <summary>
	/// An unfinished run is reused rather than replaced, so its values carry on. Only
	/// EndRunTracking clears it.
	/// </summary>
	public void StartRunTracking()
	{
		if (CurrentRun == null) {
			CurrentRun = new RunStatistics();
		}
		CurrentRun.StartTracking(false);
	}

	public void StopRunTracking(bool isEnding)
	{
		if (CurrentRun != null && CurrentRun.IsTracking) {
			CurrentRun.StopTracking(isEnding);
		}
	}

	/// <summary>
	/// Stops tracking with isEnding set to true, then merges and saves the run. Clearing CurrentRun
	/// afterwards makes the next StartRunTracking begin a fresh run.
	/// </summary>
	public void EndRunTracking()
	{
		StopRunTracking(true);

		// calculate & persist statistics
		if (CurrentRun != null) {
			CurrentProfile.LastRun = CurrentRun;
			CurrentProfile.Union(CurrentRun);
		}
		CurrentProfile.Save();

		// clean
		CurrentRun = null;
	}

	#region Reporting
	/// <summary>
	/// Events that arrive with no run, or while the run is stopped, are dropped.
	/// </summary>
	public void ReportDamageDealt(IDamageCarrier carrier, IDamageReceiver reciever, float damageDone)
	{
		if (CurrentRun == null || !CurrentRun.IsTracking) { return; }
		CurrentRun.ReportDamageDealt(carrier, reciever, damageDone);
	}

	public void ReportKill(IDamageCarrier carrier, IDamageReceiver reciever)
	{
		if (CurrentRun == null || !CurrentRun.IsTracking) { return; }
		CurrentRun.ReportKill(carrier, reciever);
	}
	#endregion


	/// <summary>
	/// Persistent totals across runs. AverageStatistics is recomputed only in Load, so it reflects
	/// the totals as they stood when the profile was constructed.
	/// </summary>
	public class ProfileStatistics
	{
		public RunStatistics SumStatistics;
		public RunStatistics AverageStatistics;
		public RunStatistics LastRun;
		public int RunCount;
		public Dictionary<int, int> PlayerRunCount = new Dictionary<int, int>();

		public ProfileStatistics()
		{
			Load();
		}

		/// <summary>
		/// Besides the overall run count, counts each player ID that appears in the run. These
		/// per-player counts later divide that player's averages.
		/// </summary>
		public void Union(RunStatistics runStatistics)
		{
			RunCount++;
			
			SumStatistics.Union(runStatistics);
			for (int index = 0; index < runStatistics.PerPlayerStatistics.Count; index++) {
				var playerStatistics = runStatistics.PerPlayerStatistics[index];
				if (!PlayerRunCount.ContainsKey(playerStatistics.PlayerID)) {
					PlayerRunCount.Add(playerStatistics.PlayerID, 0);
				}
				PlayerRunCount[playerStatistics.PlayerID]++;
			}
		}

		/// <summary>
		/// Run data is held as serialized strings so the struct can go to SaveLoadManager in one
		/// piece. Averages are not stored.
		/// </summary>
		[System.Serializable]
		public struct ProfileSave
		{
			public int RunCount;
			public string SumStatistics;
			public string CurrentRun;
			public string PlayerRunCount;
		}

		public void Save()
		{
			ProfileSave save = new ProfileSave();
			save.RunCount = RunCount;
			save.CurrentRun = LastRun.Serialize();
			save.SumStatistics = SumStatistics.Serialize();
			save.PlayerRunCount = XMLUtility.ToXML(PlayerRunCount.ToArray());
			SaveLoadManager.Save("MAIN_STATISTICS_PROFILE_KEY", save);
		}

		/// <summary>
		/// If nothing is saved under the key, counts start at zero with empty sums and LastRun is
		/// not assigned.
		/// </summary>
		public void Load()
		{
			ProfileSave save = new ProfileSave();
			if (SaveLoadManager.Load<ProfileSave>("MAIN_STATISTICS_PROFILE_KEY", out save, false)) {
				RunCount = save.RunCount;
				LastRun = RunStatistics.Deserialize(save.CurrentRun);
				SumStatistics = RunStatistics.Deserialize(save.SumStatistics);
				PlayerRunCount = XMLUtility.FromXML<DictionaryExtension.SerializableKeyValuePair<int, int>[]>(save.PlayerRunCount).ToDictionary();
			} else {
				RunCount = 0;
				SumStatistics = new RunStatistics();
			}

			CalculateSpecialStatistics();
		}

		/// <summary>
		/// Copies the sums into a fresh RunStatistics and divides by run counts. For example, with
		/// RunCount 4, a summed ValueMap entry of 20 becomes 5.
		/// </summary>
		private void CalculateSpecialStatistics()
		{
			AverageStatistics = new RunStatistics();
			if (RunCount != 0) {
				AverageStatistics.Union(SumStatistics);
				// Calculate average statistics data: apply average
				var keys = System.Linq.Enumerable.ToList(AverageStatistics.EntitySeenCount.Keys);
				foreach (var key in keys) {
					AverageStatistics.EntitySeenCount[key] /= RunCount;
				}
				for (int index = 0; index < AverageStatistics.ValueMap.Length; index++) {
					AverageStatistics.ValueMap[index] /= RunCount;
				}

				for (int index = 0; index < AverageStatistics.PerPlayerStatistics.Count; index++) {
					var playerStatistics = AverageStatistics.PerPlayerStatistics[index];

					// how many times has this player played?
					int playerRunCount = 0;
					// A player missing from the counts is added with 0 and then skipped by the
					// check below.
					if (!PlayerRunCount.TryGetValue(playerStatistics.PlayerID, out playerRunCount)) {
						PlayerRunCount.Add(playerStatistics.PlayerID, playerRunCount);
					}
					
					// if not played, we don't care. skip
					if (playerRunCount > 0) {

						// avoid nullpointers in display because carrier objects are dead atm
						playerStatistics.KilledByEntity = null;
						for (int index2 = 0; index2 < playerStatistics.ValueMap.Length; index2++) {
							// Per-player values use that player's own run count, not RunCount. A
							// player with 2 runs and a summed value of 10 averages 5.
							playerStatistics.ValueMap[index2] /= playerRunCount;
						}

						var keys2 = playerStatistics.EntityStatisticsMap.Keys;
						foreach (var key2 in keys2) {
							var entityStatistics = playerStatistics.EntityStatisticsMap[key2];
							for (int index2 = 0; index2 < entityStatistics.ValueMap.Length; index2++) {
								entityStatistics.ValueMap[index2] /= playerRunCount;
							}
						}
					}
				}
			}
		}
	}
}
