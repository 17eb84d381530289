/*
 * Forwards game lifecycle events to LastEncounterAnalyticsManager: sessions, runs, lobby and biome
 * entry, cell entry, player downs and weapon research. A single persistent instance listens for
 * game state changes and for run start and end. At each run start it creates one
 * PlayerComponentTracker per active player, which records when each weapon definition or component
 * was equipped and the damage dealt while it was. When a component leaves, its elapsed time and
 * damage are added into the shared _componentReport through the static instance. At run end the
 * trackers are unsubscribed and flushed, then the report is sent and cleared.
 */
using System;
using System.Collections.Generic;
using Belvaren.Analytics;
using UnityEngine;

public class PlayerActivityTrackingManager : MonoBehaviour {
    #region Private Fields
    /// <summary>
    /// The trackers reach the shared report through this static field, so Remove depends on Start
    /// having set it.
    /// </summary>
    private static PlayerActivityTrackingManager _instance;
    /// <summary>
    /// Reset to 0 by StartSession and incremented before each run is reported, so the first run of
    /// a session reports 1.
    /// </summary>
    private int _runCount;
    private GalaxySector _currentSector;
    private List<PlayerComponentTracker> _playerTrackers = new List<PlayerComponentTracker>();
    /// <summary>
    /// Per-ID totals from all players' trackers for the current run, keyed by definition or
    /// component ID; ReportComponentUsage sends and clears them.
    /// </summary>
    private Dictionary<string, ComponentData> _componentReport = new Dictionary<string, ComponentData>();
    /// <summary>
    /// Add returns false for a name already present, which EnterCell passes on as whether this is
    /// the first visit this run; cleared by EndRun.
    /// </summary>
    private HashSet<string> _visitedSituations = new HashSet<string>();
    #endregion

    #region Public Types (Structs, enums, classes, etc.)
    /// <summary>
    /// While a sample is open in a tracker, Time holds the equip timestamp and Health the damage
    /// dealt so far; in the report both fields are running totals.
    /// </summary>
    [Serializable]
    public struct ComponentData {
        public float Time;
        public float Health;

        /// <summary>
        /// Adds the sample's elapsed time up to now and its damage to this total. Example: equipped
        /// at 10s and removed at 25s with 40 damage, a total of Time 5, Health 100 becomes Time 20,
        /// Health 140.
        /// </summary>
        public void ProcessSample(ComponentData sample) {
            Time += UnityEngine.Time.time - sample.Time;
            Health += sample.Health;
        }
    }

    public class PlayerComponentTracker {
        #region Private Fields
        private PlayerInterface _pi;
        /// <summary>
        /// _components is the list the damage listener walks; _componentData holds the open
        /// samples; Add and Remove keep the two in step.
        /// </summary>
        private List<string> _components = new List<string>();
        private Dictionary<string, ComponentData> _componentData = new Dictionary<string, ComponentData>();
        #endregion

        #region Construction
        /// <summary>
        /// Subscribes first, then opens samples for the active weapon system's definition and
        /// components, because items equipped before this point raise no added event here.
        /// </summary>
        public PlayerComponentTracker(PlayerInterface pi) {
            _pi = pi;

            var wcm = pi.PlayerWeaponComponentManager;
            wcm.OnWeaponComponentAdded.AddListener(WeaponComponentAddedListener);
            wcm.OnWeaponComponentRemoved.AddListener(WeaponComponentRemovedListener);
            wcm.OnWeaponComponentReplaced.AddListener(WeaponComponentReplacedListener);
            wcm.OnWeaponDefinitionReplaced.AddListener(WeaponDefinitionReplacedListener);
            wcm.OnWeaponDefinitionAdded.AddListener(WeaponDefinitionAddedListener);

            // This event fires for every entity's damage; EntityDamagedListener keeps only hits
            // whose carrier is owned by this player.
            EntityDamageReceiver.OnAnyEntityDamaged.AddListener(EntityDamagedListener);

            var cws = pi.PlayerWeaponSystemManager.ActiveWeaponSystem as ComponentWeaponSystem;
            if (cws != null) {
                Add(cws.Definition.ID);

                foreach (var component in cws.Components) {
                    Add(component.ID);
                }
            }
        }

        public int PlayerID {
            get { return _pi.PlayerID; }
        }

        /// <summary>
        /// An ID already open is ignored, so it keeps its original start time.
        /// </summary>
        private void Add(string id) {
            if (!_componentData.ContainsKey(id)) {
                _components.Add(id);
                _componentData.Add(id, new ComponentData {
                    Time = UnityEngine.Time.time
                });
            }
        }

        private void Remove(string id) {
            if (_componentData.ContainsKey(id)) {
                var current = _componentData[id];
                // ComponentData is a struct, so sum is a copy; the changed value has to be stored
                // back into the report for it to stick.
                var sum = PlayerActivityTrackingManager._instance._componentReport.GetOrAdd(id);
                sum.ProcessSample(current);
                PlayerActivityTrackingManager._instance._componentReport[id] = sum;

                _components.Remove(id);
                _componentData.Remove(id);
            }
        }

        /// <summary>
        /// Besides unsubscribing, this closes the samples of the active weapon system into the
        /// report; OnRunEndedListener calls it before EndRun so those last durations are included.
        /// </summary>
        public void RemoveListeners() {
            var wcm = _pi.PlayerWeaponComponentManager;
            wcm.OnWeaponComponentAdded.RemoveListener(WeaponComponentAddedListener);
            wcm.OnWeaponComponentRemoved.RemoveListener(WeaponComponentRemovedListener);
            wcm.OnWeaponComponentReplaced.RemoveListener(WeaponComponentReplacedListener);
            wcm.OnWeaponDefinitionReplaced.RemoveListener(WeaponDefinitionReplacedListener);
            wcm.OnWeaponDefinitionAdded.RemoveListener(WeaponDefinitionAddedListener);

            EntityDamageReceiver.OnAnyEntityDamaged.RemoveListener(EntityDamagedListener);

            var cws = _pi.PlayerWeaponSystemManager.ActiveWeaponSystem as ComponentWeaponSystem;
            if (cws != null) {
                Remove(cws.Definition.ID);
                foreach (var component in cws.Components) {
                    Remove(component.ID);
                }
            }
        }
        #endregion

        #region Event Callbacks
        /// <summary>
        /// Credits the damage amount to every open ID of this player. Example: a definition and two
        /// components open and a hit of 10 gives each of the three +10.
        /// </summary>
        private void EntityDamagedListener(IDamageCarrier arg1, IDamageReceiver arg2, float arg3) {
            // Filter for this entity dealing damage
            var eo = arg1.Owner;
            if (eo == _pi) {
                foreach (var component in _components) {
                    var tmp = _componentData[component];
                    tmp.Health += arg3;
                    // Writes the struct copy back into the dictionary.
                    _componentData[component] = tmp;
                }
            }
        }

        private void WeaponDefinitionAddedListener(WeaponDefinitionInstance obj) {
            Add(obj.Definition.ID);
        }

        private void WeaponDefinitionRemovedListener(WeaponDefinitionInstance obj) {
            Remove(obj.Definition.ID);
        }

        /// <summary>
        /// Closes the old definition's sample into the report, then opens one for the new
        /// definition.
        /// </summary>
        private void WeaponDefinitionReplacedListener(WeaponDefinition arg1, WeaponDefinitionInstance arg2) {
            Remove(arg1.ID);
            Add(arg2.Definition.ID);
        }

        /// <summary>
        /// Remove runs before Add, so if the old and new component share an ID, the old sample goes
        /// into the report and a fresh one starts at the current time.
        /// </summary>
        private void WeaponComponentReplacedListener(int arg1, WeaponComponent arg2, WeaponComponentInstance arg3) {
            WeaponComponentRemovedListener(arg1, arg2);
            WeaponComponentAddedListener(arg1, arg3);
        }

        private void WeaponComponentRemovedListener(int arg1, WeaponComponent arg2) {
            Remove(arg2.ID);
        }

        private void WeaponComponentAddedListener(int arg1, WeaponComponentInstance arg2) {
            Add(arg2.Component.ID);
        }
        #endregion
    }
    #endregion

    #region Hidden
    /// <summary>
    /// Any later copy destroys itself, so only the first instance calls Initialize and its
    /// listeners are registered once.
    /// </summary>
    private void Start() {
        // Destroy redundant activity trackers
        if (_instance != null && _instance != this) {
            Destroy(gameObject);
        } else {
            _instance = this;

            Initialize();
        }
    }

    private void Initialize() {
        // Keeps the tracker alive across scene loads, so the session and run listeners stay in
        // place.
        DontDestroyOnLoad(gameObject);

        GameLogic.Instance.OnStateChanged.AddListener(OnStateChangeListener);

        RunManager.OnRunStarted.AddListener(OnRunStartedListener);
        RunManager.OnRunEnded.AddListener(OnRunEndedListener);
    }

    /// <summary>
    /// StartRun is reported before the NewPlayer entries of the run.
    /// </summary>
    private void OnRunStartedListener() {
        StartRun();
        PlayerReferenceManager.Instance.OnPlayerDowned.AddListener(PlayerDownedListener);
        PlayerReferenceManager.Instance.ForeachActivePlayerInterface(pd => {
            NewPlayer(pd);
            _playerTrackers.Add(new PlayerComponentTracker(pd.SessionData.Interface));
        });
    }

    /// <summary>
    /// Unsubscribes and flushes each tracker into _componentReport before EndRun, which sends the
    /// report.
    /// </summary>
    private void OnRunEndedListener(RunManager.RunResult obj) {
        PlayerReferenceManager.Instance.OnPlayerDowned.RemoveListener(PlayerDownedListener);

        foreach (var playerTracker in _playerTrackers) {
            playerTracker.RemoveListeners();
        }
        _playerTrackers.Clear();

        EndRun(obj);
    }

    /// <summary>
    /// Reports the scene name of the current cell's central situation, or "None" if the cell,
    /// situation or data asset is missing.
    /// </summary>
    private void PlayerDownedListener(PlayerData obj) {
        var currentCell = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
        if(currentCell != null) {
            var currentSituation = currentCell.CentralSituation;

            if(currentSituation != null && currentSituation.SituationDataAsset != null) {
                LastEncounterAnalyticsManager.PlayerDown(GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell().CentralSituation.SituationDataAsset.SceneName);
                                
                return;
            }
        }

        LastEncounterAnalyticsManager.PlayerDown("None");
    }

    /// <summary>
    /// Recognised transitions: loading to menu ends the session; menu or multiplayer registration
    /// into loading starts a session; leaving loading for playing enters the biome and listens for
    /// cell changes; leaving it for the lobby enters the lobby.
    /// </summary>
    private void OnStateChangeListener(AbstractMachineState arg1, AbstractMachineState arg2) {
        // Entering the menu
        if (arg2 is GameStateMenu && arg1 is GameStateLoading) {
            EndSession();
            return;
        }

        // Start session
        if (arg1 is GameStateMenu || arg1 is GameStateMultiplayerRegister) {
            if (GameStateLoading.CameFromOrIsLoading(arg2)) {
                StartSession();
                return;
            }
        }

        // Enter biome or lobby
        if(GameStateLoading.CameFromOrIsLoading(arg1)) {
            if (arg2 is GameStatePlaying) {
                var biome = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData;
                var seed = GalaxyProgressRuntimeManager.Instance.CurrentGalaxySeed;
                EnterBiome(biome.BiomeID, seed);

                if (GalaxyHexCellDiscoveryTracker.HasInstance) {
                    GalaxyHexCellDiscoveryTracker.Instance.OnCellIDChanged.AddListener(CellChangeListener);
                }
            }
            else if (arg2 is GameStateLobby) {
                EnterLobby();
            }
        }
    }

    /// <summary>
    /// The point arguments are not used; the current cell is read from the tracker instead.
    /// </summary>
    private void CellChangeListener(Point2Int arg1, Point2Int arg2) {
        GalaxyHexCell currentCell = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
        EnterCell(currentCell);
    }

    private void OnDestroy() {
        if (_instance == this) {
            _instance = null;
        }
    }

    /// <summary>
    /// Closes any open session with AppQuit, then forces an upload whether or not a session was
    /// open.
    /// </summary>
    private void OnApplicationQuit() {
        if (AnalyticsManager.CurrentSessionAnalytics != null) {
            AnalyticsManager.EndSession(SessionEndReasons.AppQuit);
        }
        AnalyticsManager.ForceUpload();
    }

    /// <summary>
    /// Removing before adding prevents a second subscription when a new session starts.
    /// </summary>
    private void StartSession() {
        _runCount = 0;

        LastEncounterAnalyticsManager.StartSession(null);

        AccountReferenceManager.Instance.GlobalProgressionManager.OnWeaponPartResearched.RemoveListener(WeaponPartResearchedListener);
        AccountReferenceManager.Instance.GlobalProgressionManager.OnWeaponPartResearched.AddListener(WeaponPartResearchedListener);
    }

    private void EndSession() {
        // Ends with Timeout when the session timer exists and is in its Screen state, otherwise
        // with AppQuit.
        LastEncounterAnalyticsManager.EndSession((TemporarySessionTimer.RawInstance != null && TemporarySessionTimer.RawInstance.State == TemporarySessionTimer.TimerStateType.Screen) ? SessionEndReasons.Timeout : SessionEndReasons.AppQuit);
    }

    /// <summary>
    /// Builds two arrays of ID-to-value pairs with the same ID order, one for damage and one for
    /// time; clearing afterwards makes the next run start from empty totals.
    /// </summary>
    private void ReportComponentUsage() {
        var health = new KeyValuePair<string, object>[_componentReport.Count];
        var time = new KeyValuePair<string, object>[_componentReport.Count];

        {
            int i = 0;
            foreach (var kvp in _componentReport) {
                health[i] = new KeyValuePair<string, object>(kvp.Key, kvp.Value.Health);
                time[i] = new KeyValuePair<string, object>(kvp.Key, kvp.Value.Time);
                i++;
            }
        }

        LastEncounterAnalyticsManager.ReportComponentDamageData(health);
        LastEncounterAnalyticsManager.ReportComponentTimeData(time);

        _componentReport.Clear();
    }

    private void EndRun(RunManager.RunResult result) {
        ReportComponentUsage();
        LastEncounterAnalyticsManager.EndRun(result);
        _visitedSituations.Clear();
    }

    private void StartRun() {
        _runCount++;
        LastEncounterAnalyticsManager.StartRun(_runCount, GalaxyProgressRuntimeManager.Instance.GetRunSeed(), PlayerReferenceManager.Instance.ActivePlayerCount);
    }

    private void EnterLobby() {
        LastEncounterAnalyticsManager.EnterLobby(PlayerReferenceManager.Instance.ActivePlayerCount);
    }

    private void EnterBiome(string biomeID, int seed) {
        LastEncounterAnalyticsManager.EnterBiome(biomeID, seed);
    }

    /// <summary>
    /// Each missing link logs a warning and skips the report.
    /// </summary>
    private void EnterCell(GalaxyHexCell cell) {
        if(cell == null) {
            Debug.LogWarning("AnalyticsWarning: Cell is null");
            return;
        }

        if(cell.CentralSituation == null) {
            Debug.LogWarning("AnalyticsWarning: Cell central situation is null", cell);
            return;
        }

        if(cell.CentralSituation.SituationDataAsset == null) {
            Debug.LogWarning("AnalyticsWarning: Situation data asset is null!", cell.CentralSituation);
            return;
        }

        var name = cell.CentralSituation ? cell.CentralSituation.SituationDataAsset.SceneName : "Null Central Situation";

        // Mean health fraction of the active players. Example: 50 of 100 and 80 of 100 gives (0.5
        // + 0.8) / 2 = 0.65.
        var avgHealth = 0f;
        PlayerReferenceManager.Instance.ForeachActivePlayerInterface(pd => {
            var dse = pd.SessionData.Interface.DestroyableStatEntity;
            avgHealth += dse.Health / dse.HealthMax;
        });
        avgHealth /= PlayerReferenceManager.Instance.ActivePlayerCount;

        LastEncounterAnalyticsManager.EnterCell(avgHealth, name, _visitedSituations.Add(name));
    }

    private void NewPlayer(PlayerData pd) {
        LastEncounterAnalyticsManager.NewPlayer(pd.PlayerID, pd.SessionData.PlayerShipDataID, pd.SessionData.PlayerAvatarDataID);
    }

    private void WeaponPartResearchedListener(string obj, bool isResearch) {
        LastEncounterAnalyticsManager.WeaponPartResearched(obj, isResearch);
    }
    #endregion Hidden
}
