/*
 * Holds one run's progress across scene loads: a list of per-galaxy entries, each with a biome ID
 * and a seed, an index into that list, and the run seed. The singleton is found or created on
 * demand and survives loads, and duplicates destroy themselves in Awake. PrepareStartingBiome
 * seeds Unity's global random state from the run seed and appends the first entry. The
 * current-entry properties read CurrentGalaxyIndex and resolve biomes through
 * GalaxyProgressDataManager, and CustomReset empties everything for a new run.
 */
using UnityEngine;
using System.Collections.Generic;

public class GalaxyProgressRuntimeManager : MonoBehaviour {

    private static GalaxyProgressRuntimeManager _instance;

    // instance ********************************************************************
    public static bool HasInstance {
        get { return _instance != null; }
    }

    public static GalaxyProgressRuntimeManager Instance {
        get {
            // Searches the scene first, then creates a new object, so this never returns null.
            if(_instance==null) {
                _instance = GameObject.FindObjectOfType<GalaxyProgressRuntimeManager>();
                if(_instance==null) {
                    _instance = new GameObject("GalaxyProgressRuntimeManager_FORCED").AddComponent<GalaxyProgressRuntimeManager>();
                }
            }
            return _instance;
        }
    }

    [Header("Runtime Galaxy Data")]
    public int CurrentGalaxyIndex = 0;

    [Header("Testing dummy")]
    public int OverrideGalaxyIndex = 0;
    public bool UseOverrideGalaxyIndex = false;

    [Header("Run Seed - Edit Time or set from code")]
    public int CustomRunSeed = -1;
    public bool ShouldResetCustomRunSeed = true;

    [Header("Runtime")]
    public int RandomBackupRunSeed = -1;

    public List<GalaxyProgressData> GalaxyProgressData = new List<GalaxyProgressData>();




    /// <summary>
    /// Only the first instance survives scene loads; a later copy destroys its whole GameObject,
    /// not just this component.
    /// </summary>
    void Awake() {
        if(_instance==null) {
            _instance = this;
        }
        else if(_instance!=this) {
            Debug.LogError("Duplicate GalaxyProgressRuntimeManager found, deleting");
            GameObject.Destroy(gameObject);
        }
        if(_instance==this) {
            GameObject.DontDestroyOnLoad(gameObject);
        }
    }

    public void SetRunSeed(int customRunSeed) {
        CustomRunSeed = customRunSeed;
    }

    /// <summary>
    /// A negative CustomRunSeed means no fixed seed, so a random seed is drawn once and reused
    /// until CustomReset. Random.Range(0, int.MaxValue) never returns a negative, so the cached
    /// value is kept after the first draw.
    /// </summary>
    public int GetRunSeed() {
        if(CustomRunSeed<0) {
            // random, using a backup seed for the run so that it
            // always returns its seed
            if(RandomBackupRunSeed<0) {
                RandomBackupRunSeed = Random.Range(0, int.MaxValue);
            }
            return RandomBackupRunSeed;
        }
        else {
            return CustomRunSeed;
        }
    }

    /// <summary>
    /// Needs CurrentGalaxyIndex to be inside the list, because CurrentGalaxyData is not
    /// null-checked here.
    /// </summary>
    public int CurrentGalaxySeed {
        get {
            return CurrentGalaxyData.Seed;
        }
    }

    /// <summary>
    /// Gives the current biome's position in the manager's biome list, not its position in this
    /// run's list.
    /// </summary>
    public int GetRealGalaxyIndexBecauseSkips() {
        return GalaxyProgressDataManager.Instance.GetBiomeIndexFromID(CurrentGalaxyBiomeData.BiomeID);
    }

    public int GetOverridenGalaxyIndex() {
        if(UseOverrideGalaxyIndex) {
            return OverrideGalaxyIndex;
        }
        return CurrentGalaxyIndex;
    }

    /// <summary>
    /// Steps forward through the manager's IDs from the current one, wrapping around and replacing
    /// the last ID with the first. For example, with IDs [A,B,C,D,E], current C and count 3: index
    /// 3 gives D, index 4 is last so it becomes A, then B. An unknown current ID makes IndexOf
    /// return -1, so the walk starts at index 0.
    /// </summary>
    public List<string> GetBiomeIDsForPortals(int count) {
        List<string> paths = GalaxyProgressDataManager.Instance.BiomeIDs;
        List<string> choices = new List<string>();

        int startFrom = paths.IndexOf(CurrentGalaxyData.BiomeID);

        for(int i = 0; i < count; i++) {
            startFrom += 1;
            startFrom %= paths.Count;
            if(startFrom==paths.Count-1) { // skip end boss
                startFrom = 0;
            }
            choices.Add(paths[startFrom]);
        }

        return choices;
    }

    public int GetKeyCountRequired(string portalID) {
        return GalaxyProgressDataManager.Instance.GetPortalKeyCount(portalID, CurrentGalaxyData.BiomeID);
    }

    /// <summary>
    /// Seeding first makes the presentation seed and any random starting biome repeat for the same
    /// run seed. The entry is appended, so after CustomReset it sits at index 0.
    /// </summary>
    public void PrepareStartingBiome() {
        Random.InitState(GetRunSeed());
        // It is important to always keep the progression deterministic according
        // to the galaxy seed. For this reason, generate this deterministically
        // according to the current progression's seed
        int presentationSeed = Random.Range(int.MinValue, int.MaxValue);

        string nextBiomeID = string.Empty;
        if(GalaxyProgressDataManager.Instance.UseCustomStartingBiomeID) {
            nextBiomeID = GalaxyProgressDataManager.Instance.CustomStartingBiomeID;
        }
        else {
            Debug.LogError("Choosing starting biome at random, is this what you wanted?", this.gameObject);
            nextBiomeID = GalaxyProgressDataManager.Instance.BiomeIDs[Random.Range(0, GalaxyProgressDataManager.Instance.BiomeIDs.Count)];
        }
        AddGalaxyProgressData(nextBiomeID, presentationSeed);
    }

    /// <summary>
    /// Returns null instead of throwing when the index is outside the list, for example before any
    /// entry exists.
    /// </summary>
    public GalaxyProgressData CurrentGalaxyData {
        get {
            if(CurrentGalaxyIndex >= 0 && CurrentGalaxyIndex < GalaxyProgressData.Count) {
                return GalaxyProgressData[CurrentGalaxyIndex];
            }
            return null;
        }
    }

    public GalaxyBiomeData CurrentGalaxyBiomeData {
        get {
            return GalaxyProgressDataManager.Instance.GetBiomeDataFromID(CurrentGalaxyData.BiomeID);
        }
    }

    public GalaxyProgressData NextGalaxyData {
        get {
            if(CurrentGalaxyIndex < GalaxyProgressData.Count - 1) {
                return GalaxyProgressData[CurrentGalaxyIndex + 1];
            }
            return null;
        }
    }

    public void AddGalaxyProgressData(string biomeID, int seed) {
        GalaxyProgressData.Add(new GalaxyProgressData(biomeID, seed));
    }

    public bool IsInTutorialBiome {
        get {
            if(!SceneDataManager.Instance.IsGameplayScene()) {
                return false;
            }

            // The range check runs first, so CurrentGalaxyBiomeData is read only when an entry
            // exists.
            return CurrentGalaxyIndex >= 0 && CurrentGalaxyIndex < GalaxyProgressData.Count &&
                CurrentGalaxyBiomeData==GalaxyProgressDataManager.Instance.BiomeDataZero;
        }
    }

    public bool IsRedFinalBiome {
        get {
            if(!SceneDataManager.Instance.IsGameplayScene()) {
                return false;
            }

            return CurrentGalaxyIndex >= 0 && CurrentGalaxyIndex < GalaxyProgressData.Count &&
                CurrentGalaxyBiomeData.BiomeID == "RedFinal";
        }
    }

    public void SetGalaxyIndex(int newValue) {
        CurrentGalaxyIndex = newValue;
    }

    /// <summary>
    /// A custom seed survives unless ShouldResetCustomRunSeed is set; the random backup seed is
    /// always cleared.
    /// </summary>
    public void CustomReset() {
        SetGalaxyIndex(0);
        GalaxyProgressData.Clear();
        if(ShouldResetCustomRunSeed) {
            CustomRunSeed = -1;
        }
        RandomBackupRunSeed = -1;
    }

}
