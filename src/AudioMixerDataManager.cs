/*
 * Maps string IDs to the groups, snapshots and default volumes of one master AudioMixer, and
 * converts 0–1 volumes to and from the decibel values of exposed mixer parameters. The asset is
 * loaded lazily from Resources as a shared instance. Group and snapshot lookups read private
 * dictionaries that start empty and are filled by CustomInitialize, so before that call every
 * group ID is reported missing and lookups fall back to the master data or the default snapshot.
 * PrepareCachedData builds the ID list that AudioClipPlayData.CacheIndices searches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(menuName = "Manager/AudioMixerDataManager", fileName = "AudioMixerDataManager")]
public class AudioMixerDataManager : ScriptableObject
{
    public static string ResourcePath = "AudioMixerDataManager";

    private static AudioMixerDataManager _instance;
    /// <summary>
    /// Retries the Resources load while the asset is missing. Returns null with a warning when no
    /// asset of this type is found.
    /// </summary>
    public static AudioMixerDataManager Instance
    {
        get
        {
            // Initialization
            if (_instance == null)
            {
                LoadInstance();
            }
            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }

            return _instance;
        }
    }

    private static void LoadInstance()
    {
        _instance = Resources.Load(ResourcePath) as AudioMixerDataManager;
    }

    [System.Serializable]
    public class AudioMixerGroupData
    {
        public string ID;
        public AudioMixerGroup Group;
        /// <summary>
        /// The volume methods read and write this parameter. Groups with an empty name are left out
        /// of GetAudioMixerGroupIDsWithVolumeParameter.
        /// </summary>
        public string VolumeParameterName = string.Empty;
    }

    [Header("Mixer - Edit-Time-Assign")]
    public AudioMixer MasterAudioMixer;

    [Header("Audio Mixer Snapshot - Edit-Time-Assign")]
    public AudioMixerSnapshot DefaultAudioMixerSnapshot;

    [System.Serializable]
    public class AudioSnapshotData
    {
        public string ID;
        public AudioMixerSnapshot Snapshot;
    }

    public enum VolumeLinearToDecibelConversionType { Linear, Logarithmic}

    [Header("Linear to Decibel")]
    public VolumeLinearToDecibelConversionType DecibelConversionType;

    [System.Serializable]
    public class StringFloatNameValue
    {
        public string Name;
        public float Value;

        public StringFloatNameValue() { }

        public StringFloatNameValue(string n, float v)
        {
            Name = n;
            Value = v;
        }
    }

    public Dictionary<string, float> DefaultVolumesDict;

    [Header("Mixing Non-data Properties")]
    public float DefaultCrossFadeTime = 0.5f; 

    [Header("Audio Mixer Group - Edit-Time-Assign")]
    public AudioMixerGroupData MasterAudioMixerGroupData = new AudioMixerGroupData();
    public List<AudioMixerGroupData> AudioMixerGroupDataList = new List<AudioMixerGroupData>();
    public List<AudioSnapshotData> AudioMixerSnapshotDataList = new List<AudioSnapshotData>();
    private Dictionary<string, AudioMixerGroupData> AudioMixerGroupRuntimeDictionary = new Dictionary<string, AudioMixerGroupData>();
    private Dictionary<string, AudioMixerSnapshot> AudioMixerSnapshotRuntimeDictionary = new Dictionary<string, AudioMixerSnapshot>();

    // Index Caching Data
    [Header("Index Caching Data")]
    public List<string> CachedAudioMixerGroupIDList = new List<string>();

    /// <summary>
    /// Multiplier in the logarithmic conversion, dB = factor * log10(linear). With 80, a value of
    /// 0.5 gives about -24 dB.
    /// </summary>
    public float LinearToDecibelFactor = 80.0f;
    /// <summary>
    /// Endpoints for the Linear conversion type, where 0 maps to x and 1 maps to y. The defaults
    /// map 0.5 to -40 dB.
    /// </summary>
    public Vector2 DecibelRange = new Vector2(-80f, 0.0f);

    [Header("Overrides")]
    public bool ShouldOverrideApplicationFocusMute = true;
    public bool ShouldUseOverrideApplicationFocusMute = true;

    [Header("Default Volumes")]
    public List<StringFloatNameValue> DefaultVolumes = new List<StringFloatNameValue>();

    /// <summary>
    /// Inspector context-menu command that replaces DefaultVolumes with five fixed entries.
    /// </summary>
    [ContextMenu("InitializeToDefaultVolumes")] private void InitializeToDefaultVolumes()
    {
        DefaultVolumes = new List<StringFloatNameValue>();
        DefaultVolumes.Add(new StringFloatNameValue("Master", 0.75f));
        DefaultVolumes.Add(new StringFloatNameValue("Music_ToSlider", 0.75f));
        DefaultVolumes.Add(new StringFloatNameValue("SFX_Group_ToSlider", 0.75f));
        DefaultVolumes.Add(new StringFloatNameValue("VoiceOver_Group_ToSlider", 0.75f));
        DefaultVolumes.Add(new StringFloatNameValue("MuteInBackground", 1f));
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated Name, which stops CustomInitialize before the group
    /// dictionary is built.
    /// </summary>
    private void BuildDefaultVolumeDict()
    {
        DefaultVolumesDict = new Dictionary<string, float>();
        for (int i = 0; i < DefaultVolumes.Count; ++i)
        {
            DefaultVolumesDict.Add(DefaultVolumes[i].Name, DefaultVolumes[i].Value);
        }
    }

    /// <summary>
    /// A non-positive factor is replaced with 40, and the change is stored on the asset. Zero
    /// returns -80 dB directly because log10(0) is negative infinity. With factor 80, 1 gives 0 dB
    /// and 0.1 gives -80 dB.
    /// </summary>
    public float LinearToDecibel(float linear)
    {
        if (LinearToDecibelFactor <= 0.0f)
        {
            LinearToDecibelFactor = 40.0f;
        }
        float dB;

        if (linear != 0f)
        {
            dB = LinearToDecibelFactor * Mathf.Log10(linear);
        }
        else
        {
            dB = -80f;
        }

        return dB;
    }

    /// <summary>
    /// Inverts the logarithmic branch. The fixed -80 dB used for zero reads back as 0.1 with factor
    /// 80, not as 0.
    /// </summary>
    private float DecibelToLinear(float dB)
    {
        float linear = Mathf.Pow(10f, dB / LinearToDecibelFactor);

        return linear;
    }

    /// <summary>
    /// Unknown IDs resolve to MasterAudioMixerGroupData rather than null, so after an error log
    /// they set the master's parameter. In Linear mode, Lerp clamps the value to 0–1.
    /// </summary>
    public void SetAudioMixerGroupVolumeByID(string groupID, float value)
    {
        var group = GetAudioMixerGroupDataByID(groupID);
        if (group == null)
        {
            Debug.LogWarning("Group with id \"" + groupID + "\" not found!");
        }
        else
        {
            if (DecibelConversionType == VolumeLinearToDecibelConversionType.Logarithmic)
            {
                value = LinearToDecibel(value);
            }
            else
            {
                value = Mathf.Lerp(DecibelRange.x, DecibelRange.y, value);
            }

            MasterAudioMixer.SetFloat(group.VolumeParameterName, value);
        }
    }

    /// <summary>
    /// Uses the same conversion type as the setter. InverseLerp clamps Linear results to 0–1.
    /// </summary>
    public float GetAudioMixerGroupVolumeByID(string groupID)
    {
        var group = GetAudioMixerGroupDataByID(groupID);
        if (group == null)
        {
            Debug.LogWarning("Group with id \"" + groupID + "\" not found!");
        }
        else
        {
            float value;
            MasterAudioMixer.GetFloat(group.VolumeParameterName, out value);
            if (DecibelConversionType == VolumeLinearToDecibelConversionType.Logarithmic)
            {
                value = DecibelToLinear(value);
            }
            else
            {
                value = Mathf.InverseLerp(DecibelRange.x, DecibelRange.y, value);
            }

            return value;
        }

        return 0f;
    }

    /// <summary>
    /// Rebuilds when forced, or when the list is missing or its length differs. IDs follow
    /// AudioMixerGroupDataList order without the master entry, so a cached index refers to that
    /// list.
    /// </summary>
    public void PrepareCachedData(bool forceRebuild)
    {
        if (forceRebuild || CachedAudioMixerGroupIDList == null || CachedAudioMixerGroupIDList.Count != AudioMixerGroupDataList.Count)
        {
            CachedAudioMixerGroupIDList = new List<string>();
            for (int i = 0; i < AudioMixerGroupDataList.Count; ++i)
            {
                CachedAudioMixerGroupIDList.Add(AudioMixerGroupDataList[i].ID);
            }
        }
    }

    /// <summary>
    /// Must run before any group or snapshot lookup. Dictionary.Add throws on a repeated group ID,
    /// including a list group that reuses the master's ID, and on a repeated snapshot ID.
    /// </summary>
    public void CustomInitialize()
    {
        BuildDefaultVolumeDict();
        AudioMixerGroupRuntimeDictionary = new Dictionary<string, AudioMixerGroupData>();
        for (int i = 0; i < AudioMixerGroupDataList.Count; ++i)
        {
            AudioMixerGroupRuntimeDictionary.Add(AudioMixerGroupDataList[i].ID, AudioMixerGroupDataList[i]);
        }

        AudioMixerGroupRuntimeDictionary.Add(MasterAudioMixerGroupData.ID, MasterAudioMixerGroupData);

        CheckBuildAudioMixerSnapshotDictionary(true);
    }

    public List<string> GetAudioMixerGroupIDsWithVolumeParameter()
    {
        List<string> result = new List<string>();
        for (int i = 0; i < AudioMixerGroupDataList.Count; ++i)
        {
            var audioMixerGroupData = AudioMixerGroupDataList[i];
            if (!string.IsNullOrEmpty(audioMixerGroupData.VolumeParameterName))
            {
                result.Add(audioMixerGroupData.ID);
            }
        }

        return result;
    }

    public void CheckBuildAudioMixerSnapshotDictionary(bool forceRebuild)
    {
        if (forceRebuild || AudioMixerSnapshotRuntimeDictionary == null || AudioMixerGroupRuntimeDictionary.Keys.Count != AudioMixerSnapshotDataList.Count)
        {
            AudioMixerSnapshotRuntimeDictionary = new Dictionary<string, AudioMixerSnapshot>();
            for (int i = 0; i < AudioMixerSnapshotDataList.Count; ++i)
            {
                AudioMixerSnapshotRuntimeDictionary.Add(AudioMixerSnapshotDataList[i].ID, AudioMixerSnapshotDataList[i].Snapshot);
            }
        }
    }

    #region XXX Access Methods

    public bool HasAudioMixerGroupDataWithID(string id)
    {
        return AudioMixerGroupRuntimeDictionary.ContainsKey(id);
    }
    /// <summary>
    /// On a miss, logs and returns the master entry, so callers can tell a miss from a real master
    /// lookup only by the log.
    /// </summary>
    public AudioMixerGroupData GetAudioMixerGroupDataByID(string id)
    {
        if (AudioMixerGroupRuntimeDictionary.ContainsKey(id))
        {
            return AudioMixerGroupRuntimeDictionary[id];
        }

        Debug.LogError("No AudioMixerGroup With ID \"" + id + "\", returning MasterAudioMixerGroupData as default!", this);

        return MasterAudioMixerGroupData;
    }


    public AudioMixerGroup GetAudioMixerGroupByID(string id)
    {
        if (AudioMixerGroupRuntimeDictionary.ContainsKey(id))
        {
            return AudioMixerGroupRuntimeDictionary[id].Group;
        }

        Debug.LogError("No AudioMixerGroup With ID \"" + id + "\", returning default group", this);

        return MasterAudioMixerGroupData.Group;
    }

    public AudioMixerSnapshot GetAudioMixerSnapshotByID(string id)
    {
        if (AudioMixerSnapshotRuntimeDictionary.ContainsKey(id))
        {
            return AudioMixerSnapshotRuntimeDictionary[id];
        }

        Debug.LogError("No AudioMixerSnapshot with ID \"" + id + "\", returning default snapshot", this);

        return DefaultAudioMixerSnapshot;
    }

    #endregion

    /// <summary>
    /// Returns only list groups; the master entry that CustomInitialize adds to the runtime
    /// dictionary is left out.
    /// </summary>
    public List<string> GetAllAudioMixerGroupIDs()
    {
        List<string> allAudioMixerGroupIDs = new List<string>();
        for (int i = 0; i < AudioMixerGroupDataList.Count; ++i)
        {
            allAudioMixerGroupIDs.Add(AudioMixerGroupDataList[i].ID);
        }

        return allAudioMixerGroupIDs;
    }
}
