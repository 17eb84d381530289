/*
 * Singleton that owns the looping zone sounds and counts the requests for each. Built-in zone
 * types are found by enum index in ZoneDataList. Custom zones are found by ID in ZoneDict, after
 * Setup clones the biome's custom data and gives each clone its own child AudioSource.
 * StartPlaying and StopPlaying keep a per-zone counter: the loop starts or resumes on the first
 * request and pauses when the count returns to zero. Zones report volumes during Update, the
 * highest is kept, and LateUpdate writes it to the source and resets it. Instance finds an
 * existing manager or instantiates the prefab at ResourcePath.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioEnvironmentZoneManager : PoolSpawnedMonoBehaviour
{
    /// <summary>
    /// Resources path of the prefab that LoadInstance instantiates.
    /// </summary>
    public static string ResourcePath = "AudioEnvironmentZoneManager";

    /// <summary>
    /// Values other than Custom are used as indices into ZoneDataList, so the list's first entries
    /// must follow this order.
    /// </summary>
    public enum ZoneType
    {
        PoisonZone,
        HealingZone,
        GravityZone,
        ThunderstormZone,
        HiddenZone,
        Custom
    }

    [Serializable]
    public class ZoneData
    {
        public ZoneType ZoneType;

        public AudioSource ZoneAudioSource;
        public AudioClipPlayData StartPlayingData;
        public AudioClipPlayData LoopData;
        public AudioClipPlayData StopPlayingData;

        public string CustomZoneID = string.Empty;

        [Header("Runtime")]
        public int PlayerCounter;

        /// <summary>
        /// -1 means nothing has been reported since the last apply.
        /// </summary>
        public float MaxVolume = -1f;

        /// <summary>
        /// After the first start, the loop is only paused and unpaused, so it keeps its play
        /// position.
        /// </summary>
        private bool _didPlayBefore;

        public void StartPlaying(Vector3 position, float volume)
        {
            PlayerCounter++;
            if (PlayerCounter == 1)
            {
                if (StartPlayingData != null)
                {
                    // The one-shot start sound plays at the manager's position.
                    StartPlayingData.PlayClip(position);
                }

                if (_didPlayBefore)
                {
                    // On resume the volume argument is not used; the next Update reports set the
                    // volume in LateUpdate.
                    ZoneAudioSource.UnPause();
                }
                else
                {
                    // Only the first start plays the loop through LoopData and applies the volume
                    // at once.
                    LoopData.PlayClip(ZoneAudioSource);

                    UpdateMaxVolume(volume);
                    ApplyMaxVolume();

                    _didPlayBefore = true;
                }
            }
        }

        public void StopPlaying(Vector3 position)
        {
            PlayerCounter--;
            // Logs when stops outnumber starts.
            if (PlayerCounter < 0)
            {
                Debug.LogError("Player counter < 0 for zone " + ZoneType);
            }
            else if (PlayerCounter == 0)
            {
                ZoneAudioSource.Pause();
                if (StopPlayingData != null)
                {
                    StopPlayingData.PlayClip(position);
                }
            }
        }

        public void UpdateMaxVolume(float volume)
        {
            // Keeps the highest report of the frame: zones reporting 0.3 and 0.7 give 0.7.
            if (volume > MaxVolume)
            {
                MaxVolume = volume;
            }
        }

        public void ApplyMaxVolume()
        {
            // Resets to the -1 sentinel after applying, so a zone with no reports keeps its last
            // volume.
            if (MaxVolume > -1f)
            {
                ZoneAudioSource.volume = MaxVolume;
                MaxVolume = -1f;
            }
        }

        public ZoneData Clone()
        {
            // Copies only the configuration. The source, counter, MaxVolume and play state start
            // fresh, and Setup assigns a new source.
            return new ZoneData()
            {
                ZoneType = ZoneType,
                CustomZoneID = CustomZoneID,
                StartPlayingData = StartPlayingData,
                LoopData = LoopData,
                StopPlayingData = StopPlayingData
            };
        }
    }

    public List<ZoneData> ZoneDataList = new List<ZoneData>();
    /// <summary>
    /// Custom zones by ID. Duplicate IDs are logged and only the first is kept, but every clone is
    /// still added to ZoneDataList.
    /// </summary>
    public Dictionary<string, ZoneData> ZoneDict = new Dictionary<string, ZoneData>();
    private Transform _cachedTransform;

    [Header("Debug")]
    public bool LogInvalidZoneIdInUpdate = true;
    public bool CacheLogZoneIds = true;
    /// <summary>
    /// IDs already reported by UpdateZoneMaxVolume, so each invalid ID is logged only once while
    /// caching is on.
    /// </summary>
    private HashSet<string> _cachedLogZoneIDs = new HashSet<string>();

    #region SINGLETON ======================================

    public static AudioEnvironmentZoneManager Instance
    {
        get
        {
            // Unity's null check also catches a destroyed instance. The scene is searched first,
            // then the prefab is loaded.
            if (_instance == null)
            {
                _instance = FindObjectOfType<AudioEnvironmentZoneManager>();
                if (_instance == null)
                {
                    LoadInstance();
                }

                if (_instance == null)
                {
                    Debug.LogError("AudioRuntimeManager Instance is null!");
                }
            }

            return _instance;
        }
    }

    void OnDestroy()
    {
        ZoneDataList.Clear();

        // Clears the static only when it points at this object, so destroying a duplicate leaves
        // the live singleton.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private static AudioEnvironmentZoneManager _instance;

    private static void LoadInstance()
    {
        _instance = ((GameObject) Instantiate(Resources.Load(ResourcePath))).GetComponent<AudioEnvironmentZoneManager>();
    }

    /// <summary>
    /// Lets callers create the instance before its first use.
    /// </summary>
    public static void PreloadInstance()
    {
        if (_instance == null)
        {
            LoadInstance();
        }
    }

    #endregion

    public void Setup()
    {
        var parent = transform;
        // Requires GalaxyProgressRuntimeManager to have a current biome.
        var audioData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.AudioData;

        // Setup custom data
        for (int i = 0; i < audioData.CustomZoneData.Count; i++)
        {
            var customZoneData = audioData.CustomZoneData[i].Clone();
            
            var gameObject = new GameObject("CustomZoneAudioSource_" + customZoneData.CustomZoneID);
            var goTransform = gameObject.transform;
            goTransform.SetParent(parent);
            goTransform.localPosition = Vector3.zero;

            customZoneData.ZoneAudioSource = gameObject.AddComponent<AudioSource>();

            // Custom zones are appended after the built-in entries, so the built-in enum indices
            // still line up.
            ZoneDataList.Add(customZoneData);
            if (ZoneDict.ContainsKey(customZoneData.CustomZoneID))
            {
                Debug.LogError("ZoneDict already contains the zone with id \"" + customZoneData.CustomZoneID + "\"");
            }
            else
            {
                ZoneDict.Add(customZoneData.CustomZoneID, customZoneData);
            }
        }
    }

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        _cachedTransform = transform;
    }

    public ZoneData GetZone(ZoneType type, string customZoneID)
    {
        if (type == ZoneType.Custom)
        {
            ZoneData targetZone = null;
            if (ZoneDict.TryGetValue(customZoneID, out targetZone))
            {
                return targetZone;
            }
            else
            {
                return null;
            }
        }
        else
        {
            // Built-in types index the list directly, so entry n must hold the data for enum value
            // n.
            return ZoneDataList[(int) type];
        }
    }

    public void StartPlaying(ZoneType type, string customZoneID, float volume)
    {
        var zone = GetZone(type, customZoneID);
        if (zone == null)
        {
            Debug.LogError("Invalid zone " + type + " \"" + customZoneID + "\"");
        }
        else
        {
            // Start and stop one-shots play at the manager's position, not at the zone's position.
            zone.StartPlaying(_cachedTransform.position, volume);
        }
    }

    public void StopPlaying(ZoneType type, string customZoneID)
    {
        var zone = GetZone(type, customZoneID);
        if (zone == null)
        {
            Debug.LogError("Invalid zone " + type + " \"" + customZoneID + "\"");
        }
        else
        {
            zone.StopPlaying(_cachedTransform.position);
        }
    }

    public void UpdateZoneMaxVolume(ZoneType type, string customZoneID, float volume)
    {
        var zone = GetZone(type, customZoneID);
        if (zone == null)
        {
            if (LogInvalidZoneIdInUpdate)
            {
                bool shouldLog = true;
                if (CacheLogZoneIds)
                {
                    // HashSet.Add returns false when the ID is already present.
                    bool wasAdded = _cachedLogZoneIDs.Add(customZoneID);
                    if (!wasAdded)
                    {
                        // Log was already sent before
                        shouldLog = false;
                    }
                }
                else
                {
                    shouldLog = true;
                }

                if (shouldLog)
                {
                    Debug.LogError("Invalid zone " + type + " \"" + customZoneID + "\"");
                }
            }
        }
        else
        {
            zone.UpdateMaxVolume(volume);
        }
    }

    public void LateUpdate()
    {
        // LateUpdate runs after every Update in the frame, so it sees all the zone reports.
        for (int n = 0; n < ZoneDataList.Count; n++)
        {
            ZoneDataList[n].ApplyMaxVolume();
        }
    }
}
