/*
 * Keeps the player's progress across runs: weapon part research, unlocked ships and pilots, seen
 * dialogs, biome finish counts and found passive abilities. Initialize loads the saved
 * GlobalProgressionData, or clones the starting asset if there is no save, then registers a save
 * on application quit and listens for weapon parts being added. The data keeps serializable lists
 * as its saved form and rebuilds dictionaries and hash sets from them in PostLoad, which must run
 * before any lookup. PreSave copies the dictionary back into its list before saving. Each change
 * raises a SafeEvent, and changes to research points are ignored while in the tutorial biome.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

//<summary>
//This is the save class for the upgrades we use at the start of a run
//</summary>

[Serializable]
public class GlobalProgressionManager
{
    /// <summary>
    /// The bool is true when points were purchased and false when a collected component added the
    /// point.
    /// </summary>
    public SafeEvent<string, bool> OnWeaponPartResearched = new SafeEvent<string, bool>();
    public SafeEvent<string> OnWeaponPartFullyResearched = new SafeEvent<string>();

    public SafeEvent<string> OnUpdateSeenDialogID = new SafeEvent<string>();

    /// <summary>
    /// Carries the galaxy id without the finish suffix and the new finish count.
    /// </summary>
    public SafeEvent<string, int> OnGalaxyFinish = new SafeEvent<string, int>();
    /// <summary>
    /// The bool is true for a pilot and false for a ship; the int is the number of unlocked entries
    /// of that kind after the unlock.
    /// </summary>
    public SafeEvent<bool, string, int> OnUnlockPilotShip = new SafeEvent<bool, string, int>();
    public SafeEvent<string, int> OnFoundPassiveAbility = new SafeEvent<string, int>();

    public const string PROGRESSION_MANAGER_KEY = "PROGRESSION_MANAGER_KEY";
    public GlobalProgressionData Data;
    /// <summary>
    /// Finish counts share the biome visit list with plain visits, so an id "A" is stored under the
    /// separate key "A_Finish".
    /// </summary>
    private const string FinishBiomeSuffix = "_Finish";

    public bool IsEnabled => !GalaxyProgressRuntimeManager.Instance.IsInTutorialBiome;

    /// <summary>
    /// Loading comes first so Data exists before the weapon part listener can fire; saving happens
    /// only through the quit event registered here.
    /// </summary>
    public void Initialize() {
        LoadProgressionManager();
        ApplicationManager.Instance.OnApplicationQuitEvent.AddListener(SaveProgressionManager);
        PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.OnWeaponPartAdded.AddListener(OnWeaponPartAddedListener);
    }

    #region Research
    /// <summary>
    /// Gives each part exactly its required points; parts already researched are passed over by
    /// AddResearchPointsToWeaponPart.
    /// </summary>
    public void UnlockAllResearchPoints() {
        if (!IsEnabled) {
            return;
        }
        foreach (KeyValuePair<string, WeaponPartProgressData> pair in Data.WeaponProgressionData) {
            AddResearchPointsToWeaponPart(pair.Key, pair.Value.ResearchPointsRequired);
        }
    }

    /// <summary>
    /// Clears the counters but not IsResearchedOverride, so unlocked ships' default weapons stay
    /// researched; this is not blocked in the tutorial biome.
    /// </summary>
    public void ResetAllResearchPoints() {
        foreach (KeyValuePair<string, WeaponPartProgressData> pair in Data.WeaponProgressionData) {
            pair.Value.ResetPoints();
        }
    }

    /// <summary>
    /// An unknown id does nothing. Points are only added while the part is not yet researched, so
    /// the fully researched event fires once, on the call that crosses the threshold: with 3
    /// required and 2 held, adding 1 raises both events.
    /// </summary>
    public void AddResearchPointsToWeaponPart(string id, int amount = 1) {
        if (!IsEnabled) {
            return;
        }
        if (Data.WeaponProgressionData.TryGetValue(id, out WeaponPartProgressData progress)) {
            if (!progress.IsResearched) {
                progress.ResearchPointsPurchasedCount += amount;
                OnWeaponPartResearched.Invoke(progress.WeaponID, true);
                if (progress.IsResearched) {
                    OnWeaponPartFullyResearched.Invoke(progress.WeaponID);
                }
            }
        }
    }

    /// <summary>
    /// An id with no progress entry counts as not researched.
    /// </summary>
    public bool IsResearched(string id) {
        WeaponPartProgressData progress = null;
        if (!Data.WeaponProgressionData.TryGetValue(id, out progress)) {
            return false;
        }

        if (!progress.IsResearched) {
            return false;
        }

        return true;
    }
    #endregion Research

    #region Progression Data
    //<summary>
    //This sets the state for whether the starting cinematic has been shown.
    //</summary>
    public void SetDidShowStartingCinematic(bool value) {
        Data.DidShowStartingCinematic = value;
    }
    #endregion Progression Data

    private void OnWeaponPartAddedListener(BaseWeaponPart weaponPart, PlayerOwnershipData pod) {
        if (!IsEnabled) {
            return;
        }
        WeaponPartProgressData progress;
        // A part with no entry leaves progress null and is ignored.
        Data.WeaponProgressionData.TryGetValue(weaponPart.ID, out progress);
        if (progress != null && !progress.IsResearched) {
            progress.CollectedComponentsCount++;
            OnWeaponPartResearched.Invoke(progress.WeaponID, false);
            if (progress.IsResearched) {
                OnWeaponPartFullyResearched.Invoke(progress.WeaponID);
            }
        }
    }

    /// <summary>
    /// If there is no save, the starting asset's data is cloned so the asset itself is not changed;
    /// PostLoad rebuilds the lookups in both cases.
    /// </summary>
    public void LoadProgressionManager() {
        if (!SaveLoadManager.Load(PROGRESSION_MANAGER_KEY, out Data, false)) {
            Data = StartingGlobalProgression.Instance.Data.Clone();
        }

        Data.PostLoad();
    }

    /// <summary>
    /// Runs only from the application quit event registered in Initialize.
    /// </summary>
    private void SaveProgressionManager() {
        Data.PreSave();

        SaveLoadManager.Save(PROGRESSION_MANAGER_KEY, Data);
    }

    /// <summary>
    /// The reset data is not written to disk until the next save.
    /// </summary>
    public void ResetProgression() {
        Debug.LogError("Reseting global progression!");
        Data = StartingGlobalProgression.Instance.Data.Clone();
        Data.PostLoad();
    }
    
    public void FinishGalaxyBiome(string id) {
        string biomeID = id + FinishBiomeSuffix;

        Data.UpdateBiomeEnterCount(biomeID);
        // The count is raised before it is read, so the first finish reports 1.
        OnGalaxyFinish.Invoke(id, Data.GetBiomeEnterCount(biomeID));
    }

    #region Dialog/Story
    public void UpdateSeenDialogID(string id) {
        // The hash set blocks repeats, while the list keeps the order of first sight for saving;
        // unlocks tied to the dialog are handled before the event fires.
        if (!Data.SeenDialogIDsHashset.Contains(id)) {
            Data.SeenDialogIDs.Add(id);
            Data.SeenDialogIDsHashset.Add(id);

            List<UnlockData> result = StoryDialogDataManager.Instance.GetDialogUnlockDataForID(id);
            if (result != null) {
                for (int i = 0; i < result.Count; ++i) {
                    HandleUnlockData(result[i]);
                }
            }

            OnUpdateSeenDialogID.Invoke(id);
        }
    }

    /// <summary>
    /// Only Pilot and Ship unlocks are handled; any other type is logged and skipped.
    /// </summary>
    public void HandleUnlockData(UnlockData data) {
        if (data.UnlockType == UnlockDataType.Pilot) {
            UnlockPilotID(data.UnlockID);
        } else if (data.UnlockType == UnlockDataType.Ship) {
            UnlockShipID(data.UnlockID);
        } else {
            Debug.LogError("Unknown unlock data type \"" + data.UnlockType.ToString() + "\"");
        }
    }

    /// <summary>
    /// The event fires only when the data reports a new unlock.
    /// </summary>
    public void UnlockShipID(string id) {
        bool result = Data.UnlockShipID(id);
        if (result) {
            OnUnlockPilotShip.Invoke(false, id, Data.UnlockedShipIDs.Count);
        }
    }

    public void UnlockPilotID(string id) {
        bool result = Data.UnlockPilotID(id);
        if (result) {
            OnUnlockPilotShip.Invoke(true, id, Data.UnlockedAvatarIDs.Count);
        }
    }
    #endregion Dialog/Story

    #region Passive Abilities
    /// <summary>
    /// Repeated ability ids are ignored, so the count passed to the event only grows.
    /// </summary>
    public void AcquirePassiveAbility(string abilityID) {
        if (Data.AcquirePassiveAbility(abilityID)) {
            OnFoundPassiveAbility.Invoke(abilityID, Data.PassiveAbilitiesFoundList.Count);
        }
    } 
    #endregion Passive Abilities

    [Serializable]
    public class WeaponPartProgressData {
        public string WeaponID;
        public int CollectedComponentsCount;
        public int ResearchPointsPurchasedCount;
        public bool IsResearchedOverride;
        [HideInInspector]
        public bool SeenActive;

        /// <summary>
        /// Researched when the override is set or the points reach the required count: 2 collected
        /// plus 1 purchased against 3 required is researched.
        /// </summary>
        public bool IsResearched => IsResearchedOverride || !(ResearchPoints < ResearchPointsRequired);

        public bool IsAnyDiscovered => CollectedComponentsCount > 0 || ResearchPointsPurchasedCount > 0;

        public int ResearchPoints => CollectedComponentsCount + ResearchPointsPurchasedCount;

        public int ResearchPointsRequired {
            get {
                // The part is looked up again on each read; an unknown id logs an error and
                // returns 9999, so the part then needs 9999 points or the override.
                BaseWeaponPart part = WeaponComponentManager.Instance.GetByID(WeaponID);
                if (part == null) {
                    Debug.LogErrorFormat("No weapon component found with ID {0}, but it's registered in some1's Progression Save. Did the ID change?", WeaponID);
                    return 9999;
                }
                return part.RequiredComponentsToUnlock;
            }
        }

        /// <summary>
        /// Multiplying by 1f makes this a float division: 1 point of 4 gives 0.25.
        /// </summary>
        public float ResearchProgress => ResearchPoints * 1f / ResearchPointsRequired;

        public void ResetPoints() {
            CollectedComponentsCount = 0;
            ResearchPointsPurchasedCount = 0;
        }

        public WeaponPartProgressData Clone() {
            // SeenActive is not copied and stays false in the clone.
            return new WeaponPartProgressData() {
                WeaponID = WeaponID,
                CollectedComponentsCount = CollectedComponentsCount,
                ResearchPointsPurchasedCount = ResearchPointsPurchasedCount,
                IsResearchedOverride = IsResearchedOverride
            };
        }
    }

    [Serializable]
    public class BiomeVisitData {
        public string BiomeID;
        public int VisitCount;

        public BiomeVisitData Clone() {
            return new BiomeVisitData() {
                BiomeID = BiomeID,
                VisitCount = VisitCount
            };
        }
    }

    /// <summary>
    /// The lists and flags are the serialized state; the fields marked NonSerialized and XmlIgnore
    /// are lookups that PostLoad builds from them and are lost on save.
    /// </summary>
    [Serializable]
    public class GlobalProgressionData {
        [Header("Unlocked")]
        public List<string> UnlockedShipIDs;
        public List<string> UnlockedAvatarIDs;
        public List<WeaponPartProgressData> WeaponProgressionSaveData;
        [NonSerialized]
        [XmlIgnore]
        public Dictionary<string, WeaponPartProgressData> WeaponProgressionData;

        [Header("Cinematic")]
        public bool DidShowStartingCinematic;

        [Header("Tutorial")]
        public bool DidSeeTutorial;
        public bool DidSeeTutorialRevive;
        public bool DidSeeTutorialComponentSpent;

        [HideInInspector]
        public int DeathCount;

        [NonSerialized]
        [XmlIgnore]
        public HashSet<string> SeenDialogIDsHashset;
        [NonSerialized]
        [XmlIgnore]
        public Dictionary<string, int> BiomeVisitDict;

        [Header("Generic flags")]
        public List<string> ProgressionEventFlags = new List<string>();

        [Header("Story-related")]
        public List<string> SeenDialogIDs = new List<string>();
        /// <summary>
        /// BiomeVisitDict stores list positions; entries are only ever appended, so the stored
        /// indices stay valid.
        /// </summary>
        public List<BiomeVisitData> BiomeVisitDataList = new List<BiomeVisitData>();

        [Header("Achievement Related")]
        public List<string> PassiveAbilitiesFoundList = new List<string>();
        [NonSerialized]
        [XmlIgnore]
        public HashSet<string> PassiveAbilitiesFoundHashset = new HashSet<string>();
        
        /// <summary>
        /// Returns false and adds nothing when the flag is already present.
        /// </summary>
        public bool AddProgressionFlag(string flag) {
            if (this.ProgressionEventFlags.Contains(flag)) {
                return false;
            }

            ProgressionEventFlags.Add(flag);
            return true;
        }

        public bool HasProgressionFlag(string flag) {
            return this.ProgressionEventFlags.Contains(flag);
        }

        public void PreSave() {
            if (WeaponProgressionData != null) {
                WeaponProgressionSaveData = new List<WeaponPartProgressData>(WeaponProgressionData.Values);
            }
        }

        /// <summary>
        /// Only ships that ShipDataManager knows can be unlocked; unlocking one also marks its
        /// default weapon researched through the override, whether or not that weapon had a
        /// progress entry.
        /// </summary>
        public bool UnlockShipID(string id) {
            if (!UnlockedShipIDs.Contains(id)) {
                PlayerEntityData ship = ShipDataManager.Instance.GetShipByID(id);
                if (ship != null) {
                    UnlockedShipIDs.Add(id);
                    DictionaryExtension.GetOrAdd(WeaponProgressionData, ship.DefaultWeaponDefinitionID).IsResearchedOverride = true;
                    return true;
                }
                Debug.LogError("Trying to unlock a ship that doesn't exist! " + id);
            } else {
                Debug.LogWarning("Unlocked ships already contain \"" + id + "\"");
            }
            return false;
        }

        /// <summary>
        /// Pilot ids are not checked against any data; only repeats are rejected.
        /// </summary>
        public bool UnlockPilotID(string id) {
            if (UnlockedAvatarIDs.Contains(id)) {
                Debug.LogWarning("Unlocked pilots already contain \"" + id + "\"");
                return false;
            }
            UnlockedAvatarIDs.Add(id);
            return true;
        }

        public bool AcquirePassiveAbility(string id) {
            if (!PassiveAbilitiesFoundHashset.Contains(id)) {
                PassiveAbilitiesFoundHashset.Add(id);
                PassiveAbilitiesFoundList.Add(id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the weapon dictionary from the saved list, or, when the list is empty, from the
        /// price descriptors with zero progress. Dictionary.Add throws on a repeated key, so each
        /// WeaponID may appear only once in the saved list.
        /// </summary>
        public void PostLoad() {
            WeaponProgressionData = new Dictionary<string, WeaponPartProgressData>();
            if (WeaponProgressionSaveData != null && WeaponProgressionSaveData.Count > 0) {
                for (int i = 0; i < WeaponProgressionSaveData.Count; i++) {
                    WeaponProgressionData.Add(WeaponProgressionSaveData[i].WeaponID, WeaponProgressionSaveData[i]);
                }
            } else {
                for (int i = 0; i < PriceDataManager.Instance.PartPriceDescriptors.Count; i++) {
                    string partID = PriceDataManager.Instance.PartPriceDescriptors[i].WeaponPartID;
                    WeaponProgressionData.Add(partID, new WeaponPartProgressData() { WeaponID = partID });
                }
            }

            // Collected into a set so ships sharing a default weapon mark it only once.
            HashSet<string> defaultWeaponIDs = new HashSet<string>();
            for (int i = 0; i < UnlockedShipIDs.Count; i++) {
                PlayerEntityData ship = ShipDataManager.Instance.GetShipByID(UnlockedShipIDs[i]);
                // Assumes every unlocked ship ID still resolves; a default weapon with no entry
                // gets one below.
                defaultWeaponIDs.Add(ship.DefaultWeaponDefinitionID);
            }
            foreach (string weaponID in defaultWeaponIDs) {
                WeaponPartProgressData defaultProgress;
                if (!WeaponProgressionData.TryGetValue(weaponID, out defaultProgress)) {
                    defaultProgress = new WeaponPartProgressData() { WeaponID = weaponID };
                    WeaponProgressionData.Add(weaponID, defaultProgress);
                }
                defaultProgress.IsResearchedOverride = true;
            }

            // Adds fresh entries for any known part missing from the save; ids containing "enemy"
            // in any letter case are left out.
            foreach (string partID in WeaponComponentManager.Instance.GetIDs()) {
                if (!partID.ToLower().Contains("enemy") && !WeaponProgressionData.ContainsKey(partID)) {
                    WeaponProgressionData.Add(partID, new WeaponPartProgressData() {
                        WeaponID = partID,
                        CollectedComponentsCount = 0,
                        IsResearchedOverride = false,
                        ResearchPointsPurchasedCount = 0,
                        SeenActive = false
                    });
                }
            }

            SeenDialogIDsHashset = new HashSet<string>();
            for (int i = 0; i < SeenDialogIDs.Count; i++) {
                SeenDialogIDsHashset.Add(SeenDialogIDs[i]);
            }

            // Maps each biome id to its position in BiomeVisitDataList; a repeated id in the list
            // makes Add throw.
            BiomeVisitDict = new Dictionary<string, int>();
            for (int i = 0; i < BiomeVisitDataList.Count; i++) {
                BiomeVisitDict.Add(BiomeVisitDataList[i].BiomeID, i);
            }

            PassiveAbilitiesFoundHashset = new HashSet<string>();
            for (int i = 0; i < PassiveAbilitiesFoundList.Count; i++) {
                PassiveAbilitiesFoundHashset.Add(PassiveAbilitiesFoundList[i]);
            }
        }

        /// <summary>
        /// A new biome is appended with a count of 1 and indexed at Count - 1, the position it was
        /// added at.
        /// </summary>
        public void UpdateBiomeEnterCount(string biomeID) {
            if (BiomeVisitDict.ContainsKey(biomeID)) {
                BiomeVisitDataList[BiomeVisitDict[biomeID]].VisitCount++;
            } else {
                BiomeVisitDataList.Add(new BiomeVisitData() { BiomeID = biomeID, VisitCount = 1 });
                BiomeVisitDict.Add(biomeID, BiomeVisitDataList.Count - 1);
            }
        }

        /// <summary>
        /// A biome never entered returns 0.
        /// </summary>
        public int GetBiomeEnterCount(string biomeID) {
            if (BiomeVisitDict.ContainsKey(biomeID)) {
                return BiomeVisitDataList[BiomeVisitDict[biomeID]].VisitCount;
            }
            return 0;
        }
        
        /// <summary>
        /// Makes new lists and clones each entry, so changes to the copy never reach the source;
        /// DeathCount and the lookups are not copied, so the copy needs PostLoad before use.
        /// </summary>
        public GlobalProgressionData Clone() {
            GlobalProgressionData gpd = new GlobalProgressionData();
            gpd.UnlockedShipIDs = new List<string>(this.UnlockedShipIDs);
            gpd.UnlockedAvatarIDs = new List<string>(this.UnlockedAvatarIDs);
            gpd.WeaponProgressionSaveData = new List<WeaponPartProgressData>();
            // Copies the saved list, not the dictionary, so on the starting asset this reads the
            // values set in the editor.
            for (int i = 0; i < WeaponProgressionSaveData.Count; i++) {
                gpd.WeaponProgressionSaveData.Add(WeaponProgressionSaveData[i].Clone());
            }
            gpd.DidSeeTutorial = this.DidSeeTutorial;
            gpd.DidSeeTutorialRevive = this.DidSeeTutorialRevive;
            gpd.DidSeeTutorialComponentSpent = this.DidSeeTutorialComponentSpent;
            gpd.ProgressionEventFlags = new List<string>(this.ProgressionEventFlags);
            gpd.DidShowStartingCinematic = this.DidShowStartingCinematic;
            gpd.SeenDialogIDs = new List<string>(this.SeenDialogIDs);
            gpd.BiomeVisitDataList = new List<BiomeVisitData>();
            for (int i = 0; i < BiomeVisitDataList.Count; i++) {
                gpd.BiomeVisitDataList.Add(BiomeVisitDataList[i].Clone());
            }
            gpd.PassiveAbilitiesFoundList = new List<string>(this.PassiveAbilitiesFoundList);
            return gpd;
        }
    }
}
