using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In charge of setting up the AudioMusicController, Runs at start-up and declares robust audio states based on progress
/// </summary>
public class GalaxyMusicRuntimeManager : MonoBehaviour
{
    public static string ResourcePath = "GalaxyMusicRuntimeManager";
    private static GalaxyMusicRuntimeManager _instance;

    [Header("Components")]
    public AudioMusicController AudioMusicController;

    [Header("Data")]
    public List<AudioClipPlayDataEffect> ACPDEffectList = new List<AudioClipPlayDataEffect>();
    public List<GameObject> PostSetupActivatedObjects = new List<GameObject>();
    public List<AudioSource> AudioSources = new List<AudioSource>();

    /// <summary>
    /// Singleton pattern
    /// </summary>
    public static GalaxyMusicRuntimeManager Instance
    {
        // Falls back to instantiating the Resources prefab when none is in the scene, so this
        // getter never returns null unless that load fails.
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<GalaxyMusicRuntimeManager>();

                if(_instance == null)
                {
                    LoadInstance();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// AudioSources and ACPDEffectList are matched by index; a source that is not listed, or has no
    /// matching effect or data, gets full volume 1.
    /// </summary>
    public float GetVolumeForAudioSource(AudioSource source)
    {
        int i = AudioSources.IndexOf(source);

        if(i >= 0 && i < ACPDEffectList.Count)
        {
            AudioClipPlayData acpd = ACPDEffectList[i].Data;
            if(acpd != null)
            {
                return acpd.Volume;
            }
            else
            {
                return 1f;
            }
        }
        else
        {
            return 1f;
        }
    }

    /// <summary>
    /// Load instance from resources and instantiate it automatically.
    /// You can prefab this externally and preload or place it in a scene
    /// </summary>
    private static void LoadInstance()
    {
        _instance = ((GameObject)Instantiate(Resources.Load(ResourcePath))).GetComponent<GalaxyMusicRuntimeManager>();
    }

    public static void PreloadInstance()
    {
        if(_instance == null)
        {
            LoadInstance();
        }
    }

    /// <summary>
    /// The first instance to wake becomes the singleton; any later copy destroys its whole
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        if(_instance == null)
        {
            _instance = this;
        }
        else if(_instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if(_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Requires the galaxy progress managers and the current biome to be loaded. Tracks are
    /// assigned by position, up to the shorter list, so extra biome tracks or extra effects are
    /// left unassigned.
    /// </summary>
    public void Setup()
    {
        GalaxyBiomeData biomeData = GalaxyProgressDataManager.Instance.GetBiomeDataFromID(GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID);
        List<AudioClipPlayData> acpdList = biomeData.AudioData.GameplayMusicACPDList;

        // Set new data to manager so we can start streaming the clips and also use them for later playing
        int count = Mathf.Min(acpdList.Count, ACPDEffectList.Count);

        if(acpdList.Count != ACPDEffectList.Count)
        {
            Debug.LogWarning("Biome data count not equal to the required or present - " + acpdList.Count + " vs " + ACPDEffectList.Count);
        }

        for(int i = 0; i < count; i++)
        {
            ACPDEffectList[i].Data = acpdList[i];
        }

        // Early time sampling
        List<GalaxyBiomeAudioData.AudioSourceActionSampleData> list = biomeData.AudioData.SampleData;

        if(list.Count > 0)
        {
            // Cache is so we check for any possible error in duplicates
            Dictionary<int, int> cache = new Dictionary<int, int>();

            // On a duplicate AudioSourceIndex the first entry wins; later ones are only logged.
            for(int i = 0; i < list.Count; i++)
            {
                GalaxyBiomeAudioData.AudioSourceActionSampleData sampleData = list[i];

                // Insert by source itself, not key
                if(!cache.ContainsKey(sampleData.AudioSourceIndex))
                {
                    cache.Add(sampleData.AudioSourceIndex, i);
                }
                else
                {
                    Debug.LogError("Duplicate index in sample data list at index " + i + ", index " + sampleData.AudioSourceIndex + " originally found at index " + cache[sampleData.AudioSourceIndex], biomeData.AudioData);
                }
            }

            // Only FadeIn actions get their TimeSamples overridden. A source missing from
            // AudioSources has index -1, which matches an entry only if sample data uses -1.
            for(int i = 0; i < AudioMusicController.States.Count; i++)
            {
                AudioMusicController.AudioSourceMultiState stateData = AudioMusicController.States[i];

                for(int a = 0; a < stateData.Actions.Count; a++)
                {
                    AudioMusicController.AudioSourceAction source = stateData.Actions[a];

                    if(source.ActionType == AudioMusicController.AudioSourceActionType.FadeIn)
                    {
                        // Is this audio source used for any early time samples?
                        int audioSourceIndex = AudioSources.IndexOf(source.AudioSource);

                        if(cache.ContainsKey(audioSourceIndex))
                        {
                            source.TimeSamples = list[cache[audioSourceIndex]].FadeInTimeSamples;
                        }
                    }
                }
            }

            cache.Clear();
        }

        // Objects are activated only after the track data is in place, so anything they trigger
        // sees the biome's music.
        ListExtension.GameObjectSetActive(PostSetupActivatedObjects, true);
    }

    /// <summary>
    /// If we hit a new boss victory and the next biome is changing, we should reset this new AudioClipPlayData for that specfied AudioSource 
    /// This would also replace whatever AudioClipPlayData currently present at the source if any (see target AudioMusicController's seteup for definition)
    /// </summary>
    public void SetNewACPD(AudioClipPlayData acpd, int trackIndex, bool triggerWithSelf = true)
    {
        // A null acpd is logged but still assigned and triggered.
        if(trackIndex < 0 || trackIndex >= ACPDEffectList.Count)
        {
            Debug.LogError("Invalid track index = " + trackIndex + ", we have " + ACPDEffectList.Count + " tracks!");
            return;
        }
        if(acpd == null)
        {
            Debug.LogError("ACPD is nulL");
        }

        ACPDEffectList[trackIndex].Data = acpd;

        // Volume always needs to be set earlier than the clip being triggered
        float volume = AudioSources[trackIndex].volume;
        ACPDEffectList[trackIndex].TriggerWithSelf();
        AudioSources[trackIndex].volume = volume;
    }
}
