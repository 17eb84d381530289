/*
 * Central audio service: a lazily created, scene-persistent singleton that initialises the mixer
 * and clip data managers, loads saved group volumes and routes clip and music requests. Each
 * playback request resolves a clip and mixer group from play data, by index or by ID. PlayClipFull
 * then picks a source: one supplied by the caller, a shared reference-counted looping source per
 * play data, a pooled source for one-shots with custom pitch, volume or 3D, or a named runtime
 * source. Update moves pooled sources from the playing queue back to the free queue once their
 * clip length has elapsed. Snapshot transitions re-apply the saved volumes through a coroutine
 * while the mixer blends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;


public class AudioRuntimeManager : MonoBehaviour
{

   /// <summary>
   /// Name of the prefab under a Resources folder that Instance instantiates when no manager exists
   /// in the scene.
   /// </summary>
   public static string ResourcePath = "AudioRuntimeManager";

   private static AudioRuntimeManager _instance;

   [Header("Edit-Time Assigned")] public string MasterVolumeParameterName = "MasterVolume";
   public AudioSourceRuntime DefaultAudioSourceRuntime;
   public Transform SharedAudioSourceParent;
   public AudioMusicManager MusicManager;
   /// <summary>
   /// Key of the master volume in the saved dictionary, also used as the master's mixer group ID.
   /// </summary>
   public static string SavedKey_MasterVolume = "Master";

   /// <summary>
   /// Edit-time list of named sources; BuildRuntimeData indexes it by ID, so the IDs must be unique
   /// or Dictionary.Add throws.
   /// </summary>
   public List<AudioSourceRuntime> AudioSourceRuntimeList = new List<AudioSourceRuntime>();

   private Dictionary<string, AudioSourceRuntime>
      AudioSourceRuntimeDictionary = new Dictionary<string, AudioSourceRuntime>();

   /// <summary>
   /// Keyed by play data asset: one looping AudioSource per asset, shared by every caller, with a
   /// count of outstanding requests.
   /// </summary>
   private Dictionary<AudioClipPlayData, SharedACPData> SharedACPDataDictionary =
      new Dictionary<AudioClipPlayData, SharedACPData>();

   /// <summary>
   /// Linear volumes keyed by mixer group ID or setting name; Save persists them and Load restores
   /// them.
   /// </summary>
   public Dictionary<string, float> SavedVolumesDict;

   [Header("Queued AudioSources Pitch-Shift")]
   public GameObject Default3DSettingsAudioSourcePrefab;

   public Transform QueuedAudioSourceParent;

   public string MuteInBackgroundParameterName = "MuteInBackground";


   /// <summary>
   /// The request count pairs with StopShared, which stops the source once the count returns to
   /// zero.
   /// </summary>
   public class SharedACPData
   {
      public AudioSource Source;
      public int RequestCount;
   }

   /// <summary>
   /// Pool of idle sources for one-shots; an entry leaves it when reused and returns from
   /// PlayingAudioSourcesQueue once its clip ends.
   /// </summary>
   private Queue<AudioSourceQueuedData> FreeAudioSourceQueue = new Queue<AudioSourceQueuedData>();

   /// <summary>
   /// Ordered by enqueue time; Update only inspects the head, so an entry that ends earlier but
   /// sits behind a longer clip waits until the head is done.
   /// </summary>
   private Queue<AudioSourceQueuedData>
      PlayingAudioSourcesQueue = new Queue<AudioSourceQueuedData>();

   public SafeEvent<bool> OnCanPlaySoundsChanged = new SafeEvent<bool>();

   private bool _canPlaySounds = true;

   public bool CanPlaySounds
   {
      get => _canPlaySounds;
      set
      {
         // The event fires only when the value actually changes.
         if (_canPlaySounds != value)
         {
            _canPlaySounds = value;
            OnCanPlaySoundsChanged.Invoke(true);
         }
      }
   }


   /// <summary>
   /// Minimum real-time gap in seconds between two allowed one-shots of the same clip ID when
   /// UseLastOneShotTimeCheck is set.
   /// </summary>
   public float AllowedTimeSinceLastOneShot = 0.25f;

   [Header("One Shot Time Check Settings")]
   public bool UseLastOneShotTimeCheck;

   private Dictionary<string, float> AllowedOneShotTimeDictionary = new Dictionary<string, float>();

   /// <summary>
   /// Returns the current field without the lookup or creation that Instance performs.
   /// </summary>
   public static AudioRuntimeManager RawInstance => _instance;

   public static AudioRuntimeManager Instance
   {
      get
      {
         // Lookup order is the existing field, then any manager in the scene, then the Resources
         // prefab; Initialize runs on whichever is found and guards itself against repeat calls.
         if (_instance == null)
         {
            _instance = FindObjectOfType<AudioRuntimeManager>();
            if (_instance == null)
            {
               _instance = ((GameObject)Instantiate(Resources.Load(ResourcePath))).GetComponent<AudioRuntimeManager>();
            }

            if (_instance == null)
            {
               Debug.LogError("AudioRuntimeManager Instance is null!");
            }
            else
            {
               _instance.Initialize();
            }
         }

         return _instance;
      }
   }

   /// <summary>
   /// Fallback order is the saved value, then the mixer data manager's default, then defaultValue.
   /// Either fallback is written back into the saved dictionary, so later calls take the direct
   /// lookup. Example: a key with no saved or default entry stores and returns 1.
   /// </summary>
   public float TryGetSavedAudioVolume(string key, float defaultValue = 1f)
   {
      if (SavedVolumesDict == null || !SavedVolumesDict.ContainsKey(key))
      {
         //default volume

         if (AudioMixerDataManager.Instance.DefaultVolumesDict.TryGetValue(key, out float defaultVolume))
         {
            SetSavedAudioVolume(key, defaultVolume);
            return defaultVolume;
         }

         //default default value
         Debug.LogWarning(
            $"No saved nor default volume for key \"{key}\", returning default value {defaultValue.ToString("0.00")}");
         SetSavedAudioVolume(key, defaultValue);
         return defaultValue;
      }

      return SavedVolumesDict[key];
   }

   /// <summary>
   /// Creates the dictionary on demand and inserts or overwrites; nothing reaches disk until Save.
   /// </summary>
   public void SetSavedAudioVolume(string key, float value)
   {
      if (SavedVolumesDict == null)
         SavedVolumesDict = new Dictionary<string, float>();

      if (!SavedVolumesDict.ContainsKey(key))
         SavedVolumesDict.Add(key, value);
      else
         SavedVolumesDict[key] = value;
   }

   public void ClearOneShotTimeDictionary()
   {
      AllowedOneShotTimeDictionary.Clear();
   }

   private bool _hasInitialized;

   /// <summary>
   /// Order matters: mixer and clip data are initialised and the runtime dictionary built before
   /// Load applies saved volumes to the group IDs fetched here.
   /// </summary>
   private void Initialize()
   {
      if (_hasInitialized)
         return;
      _hasInitialized = true;
      
      // Unscaled time keeps mixer transitions running while Time.timeScale is zero.
      AudioMixerDataManager.Instance.MasterAudioMixer.updateMode = AudioMixerUpdateMode.UnscaledTime;
      AudioMixerDataManager.Instance.CustomInitialize();
      AudioDataManager.Instance.CustomInitialize();
      BuildRuntimeData();

      _groupIds = AudioMixerDataManager.Instance.GetAudioMixerGroupIDsWithVolumeParameter();

      ApplicationManager.Instance.OnApplicationFocusChange.AddListener(OnApplicationFocusChangeListener);
      Load();
   }

   private void Awake()
   {
      // The first instance claims the singleton and persists across scenes; any later instance is
      // destroyed.
      bool destroyGameObj = false;
      if (_instance == null)
         _instance = this;
      else if (_instance != this)
         destroyGameObj = true;

      if (!destroyGameObj)
      {
         DontDestroyOnLoad(gameObject);
         Initialize();
      }

      if (destroyGameObj)
      {
         Debug.LogError("Destroying duplicate AudioRuntimeManager");
         Destroy(gameObject);
         return;
      }
   }

   private void Update()
   {
      // Uses real time, matching the TimeWhenDone stamps from PlayClipFull, so a zero timeScale
      // does not delay recycling.
      float curTime = Time.realtimeSinceStartup;
      while (PlayingAudioSourcesQueue.Count > 0)
      {
         var peeked = PlayingAudioSourcesQueue.Peek();
         
         if (peeked.TimeWhenDone <= curTime)
         {
            PlayingAudioSourcesQueue.Dequeue();
            FreeAudioSourceQueue.Enqueue(peeked);
         }
         else
         {
            break;
         }
      }
   }

   private void BuildRuntimeData()
   {
      AudioSourceRuntimeDictionary = new Dictionary<string, AudioSourceRuntime>();
      for (int i = 0; i < AudioSourceRuntimeList.Count; i++)
      {
         AudioSourceRuntimeDictionary.Add(AudioSourceRuntimeList[i].ID, AudioSourceRuntimeList[i]);
      }
   }

   [ContextMenu("Load")]
   private void Load()
   {
      // Reads the saved key-value array; on failure it starts empty, so every group falls back to
      // its default volume.
      DictionaryExtension.SerializableKeyValuePair<string, float>[] savedData = null;
      bool success =
         SaveLoadManager.Load<DictionaryExtension.SerializableKeyValuePair<string, float>[]>(
            "AUDIO_KEY", out savedData, false);

      if (success)
      {
         SavedVolumesDict = savedData.ToDictionary();
      }
      else
      {
         SavedVolumesDict = new Dictionary<string, float>();
      }

      // Applies the master and then each group with setToSave false; the values are already in the
      // dictionary because TryGetSavedAudioVolume writes defaults back.
      SetAudioMixerGroupVolumeByID(SavedKey_MasterVolume, TryGetSavedAudioVolume(SavedKey_MasterVolume), false);

      for (int i = 0; i < _groupIds.Count; i++)
      {
         SetAudioMixerGroupVolumeByID(_groupIds[i], TryGetSavedAudioVolume(_groupIds[i]), false);
      }
   }

   /// <summary>
   /// Writes the whole dictionary under the same key that Load reads.
   /// </summary>
   public void Save()
   {
      DictionaryExtension.SerializableKeyValuePair<string, float>[] array = SavedVolumesDict.ToArray();
      SaveLoadManager.Save("AUDIO_KEY", array);
   }

   /// <summary>
   /// Mixer group IDs that expose a volume parameter, filled in Initialize; _groupVolumes holds one
   /// captured volume per ID for snapshot transitions.
   /// </summary>
   private List<string> _groupIds = new List<string>();
   private List<float> _groupVolumes = new List<float>();

   /// <summary>
   /// Muting applies only when the data manager's override is on and says to mute, or, with no
   /// override, when the saved mute-in-background value is above zero.
   /// </summary>
   private void OnApplicationFocusChangeListener(bool focus)
   {
      if (AudioMixerDataManager.Instance.ShouldOverrideApplicationFocusMute)
      {
         if(!AudioMixerDataManager.Instance.ShouldUseOverrideApplicationFocusMute)
            return;
      }
      else
      {
         bool isMuteInBackground = TryGetSavedAudioVolume(MuteInBackgroundParameterName) > 0f;
         if (!isMuteInBackground)
            return;
      }

      if (!focus)
      {
         // Stores the saved master volume in decibels, then drops the mixer master to -80 dB;
         // regaining focus restores that value and also makes it the preserved volume.
         _cachedPreLoseFocusVolume = AudioMixerDataManager.Instance.LinearToDecibel(TryGetSavedAudioVolume(SavedKey_MasterVolume));
         AudioMixerDataManager.Instance.MasterAudioMixer.SetFloat(MasterVolumeParameterName, -80f);
      }
      else
      {
         _cachedPreservedMasterVolume = _cachedPreLoseFocusVolume;
         AudioMixerDataManager.Instance.MasterAudioMixer.SetFloat(MasterVolumeParameterName, _cachedPreLoseFocusVolume);
      }
   }

   private float _forceMasterVolumeDuration;

   private Coroutine _forceMasterVolumeCoroutine;
   private bool _isForceMasterVolumeCoroutineRunning;
   private float _cachedPreservedMasterVolume;
   private float _cachedPreLoseFocusVolume;

   /// <summary>
   /// Loops while accumulated DSP time stays within the duration, re-applying the preserved master
   /// and group volumes each frame. DSP time follows the audio clock, so it advances even when
   /// timeScale is zero. After the loop, one more frame passes and the volumes are applied a final
   /// time.
   /// </summary>
   private IEnumerator ForceMasterVolume()
   {
      float t = 0;
      
      float lastDspTime = (float)AudioSettings.dspTime;
      while (t <= _forceMasterVolumeDuration)
      {
         AudioMixerDataManager.Instance.SetAudioMixerGroupVolumeByID(SavedKey_MasterVolume, _cachedPreservedMasterVolume);
         for (int i = 0; i < _groupIds.Count; i++)
         {
            SetAudioMixerGroupVolumeByID(_groupIds[i], _groupVolumes[i], false);
         }

         var newDspTime = (float)AudioSettings.dspTime;
         float dspDelta = newDspTime - lastDspTime;

         lastDspTime = newDspTime;
      
         t += dspDelta;
         
         yield return null;
      }

      yield return null;
      
      AudioMixerDataManager.Instance.SetAudioMixerGroupVolumeByID(SavedKey_MasterVolume, _cachedPreservedMasterVolume);
      for (int i = 0; i < _groupIds.Count; i++)
      {
         SetAudioMixerGroupVolumeByID(_groupIds[i], _groupVolumes[i], false);
      }
   }

   /// <summary>
   /// Captures the saved master and group volumes before the snapshot starts so the coroutine can
   /// hold them during the transition.
   /// </summary>
   private void CoroutinedForceMasterVolume(float transitionTime)
   {
      if (_isForceMasterVolumeCoroutineRunning)
      {
         StopCoroutine(_forceMasterVolumeCoroutine);
      }
      
      _cachedPreservedMasterVolume = GetAudioMixerGroupVolumeByID(SavedKey_MasterVolume, false);
      
      _groupVolumes.Clear();
      for (int i = 0; i < _groupIds.Count; i++)
      {
         _groupVolumes.Add(GetAudioMixerGroupVolumeByID(_groupIds[i], false));
      }
      
      _forceMasterVolumeDuration = transitionTime;
      
      _forceMasterVolumeCoroutine = StartCoroutine(nameof(ForceMasterVolume));
   }


   /// <summary>
   /// The volume coroutine starts first and keeps re-applying the captured volumes for the same
   /// duration as the snapshot blend.
   /// </summary>
   public void ExecuteTransitionToSnapshot(string snapshotID, float transitionTime = 1f)
   {

      CoroutinedForceMasterVolume(transitionTime);
      
      AudioMixerSnapshot sn = AudioMixerDataManager.Instance.GetAudioMixerSnapshotByID(snapshotID);
      sn.TransitionTo(transitionTime);
   }

   /// <summary>
   /// An unknown ID logs an error and returns DefaultAudioSourceRuntime instead.
   /// </summary>
   public AudioSourceRuntime GetAudioSourceRuntimeByID(string id)
   {
      if (AudioSourceRuntimeDictionary.ContainsKey(id))
         return AudioSourceRuntimeDictionary[id];

      Debug.LogError($"AudioSourceRuntime with id \"{id}\" not found, returning default.", this);
      return DefaultAudioSourceRuntime;
   }

   /// <summary>
   /// Throttles per clip ID: the first call records now plus the gap and passes; a later call
   /// passes only once that time is reached, and each pass pushes the time forward. Example with
   /// 0.25 s: calls at 1.0, 1.1 and 1.3 s play, skip, play. With the check off, every call passes.
   /// </summary>
   public bool IsOneShotAllowed(string clipID)
   {
      if (UseLastOneShotTimeCheck)
      {
         if (AllowedOneShotTimeDictionary.ContainsKey(clipID))
         {
            float nextAllowedOneShotTime = AllowedOneShotTimeDictionary[clipID];
            float curTime = Time.realtimeSinceStartup;
            if (curTime >= nextAllowedOneShotTime)
            {
               //passed
               AllowedOneShotTimeDictionary[clipID] = curTime + AllowedTimeSinceLastOneShot;
            }
            else
            {
               //do not play
               return false;
            }
         }
         else
         {
            AllowedOneShotTimeDictionary.Add(clipID, Time.realtimeSinceStartup + AllowedTimeSinceLastOneShot);
         }
      }

      return true;
   }
   
   /// <summary>
   /// Decrements the shared request count and stops the source at zero; unknown play data is
   /// ignored. The entry stays in the dictionary, so later requests reuse its source.
   /// </summary>
   public void StopShared(AudioClipPlayData acpdata)
   {
      if (SharedACPDataDictionary.ContainsKey(acpdata))
      {
         var dict = SharedACPDataDictionary[acpdata];
         dict.RequestCount--;
         if (dict.RequestCount == 0)
         {
            dict.Source.Stop();
         }
         else if (dict.RequestCount < 0)
         {
            dict.Source.Stop();
            Debug.LogError($"Invalid request count for acpdata \"{acpdata.name}\" < 0", acpdata);
         }
      }
   }
   /// <summary>
   /// Returns the outstanding request count, or 0 when this play data has no shared source.
   /// </summary>
   public int GetSharedCount(AudioClipPlayData acpdata)
   {
      SharedACPData t = null;
      SharedACPDataDictionary.TryGetValue(acpdata, out t);

      if (t != null)
         return t.RequestCount;
      return 0;
   }
   
   /// <summary>
   /// Routes one request to a source and returns it, or null when sounds are blocked, a one-shot is
   /// throttled, or an existing shared source is reused.
   /// </summary>
   AudioSource PlayClipFull(string clipID, AudioClip clip, AudioMixerGroup group, string groupID,
      AudioClipPlayData playData, bool useSpecificPosition,
      Vector3 specificPosition, AudioSource specificAudioSource = null)
   {
      // Pitch is rolled once here so the log and the source get the same value.
      float pitch = playData.UseRandomPitch ? playData.PitchRange.Random() : playData.Pitch;

      // A null clip is only logged; the request still continues to the routing below.
      if (clip == null)
      {
         string str =
            $"Attempted to play null clip! \nClipID= \"{clipID}\"\nthrough MixerGroupID= \"{groupID}\"\nOneShot=" +
            $"{(playData.IsOneShot ? "true" : "false")}\nPitch={pitch.ToString("0.00")}\nVolume={playData.Volume.ToString("0.00")}" +
            $"\nIs2D={(playData.Is2D ? "true" : "false")}\n" +
            $"{(specificAudioSource ? $"through specific audio source on game object \"{specificAudioSource.gameObject.name}\"\n" : string.Empty)}" +
            (playData != null ? $"PlayData={playData.name}" : string.Empty);

         UnityEngine.Object debugObject = playData != null ? (UnityEngine.Object)playData : clip;

         Debug.LogError(str, debugObject);
      }

      // Checked after the null-clip log, so missing clips are still reported while sounds are
      // blocked.
      if (!CanPlaySounds)
      {
         if(AudioDataManager.Instance.ShouldLogPlayClip)
            Debug.LogWarning("Playing Sound Prevented - TEMPORARY SOLUTION.");
         return null;
      }

      if (playData.IsOneShot && !IsOneShotAllowed(clipID))
      {
         return null;
      }

      AudioSource targetSource = null;
      bool isFullyHandled = false;

      if (specificAudioSource != null)
      {
         //easiest case, we just use input.am
         targetSource = specificAudioSource;
      }
      else
      {
         // Looping requests share one source per play data. A repeat request raises the count and
         // restarts the source if it has stopped. The first request creates a child object and
         // falls through to the setup below.
         if (!playData.IsOneShot)
         {
            if (SharedACPDataDictionary.ContainsKey(playData))
            {
               //just request one more time
               var dict = SharedACPDataDictionary[playData];
               dict.RequestCount++;
               if (!dict.Source.isPlaying)
               {
                  dict.Source.Play();
               }
            }
            else
            {
               //create at new game object, then play and save
               var v = new SharedACPData();

               GameObject gameObj = new GameObject($"SharedACPData {playData.name}");
               gameObj.transform.SetParent(SharedAudioSourceParent);
               
               targetSource = gameObj.AddComponent<AudioSource>();
               v.Source = targetSource;
               v.RequestCount = 1;

               SharedACPDataDictionary.Add(playData, v);
            }
         }
         else
         {
            //do we need manual instantiation?

            //check pitch or volume
            bool requireManual = (pitch != 1f) || playData.Volume != 1f || !playData.Is2D;
            // A one-shot with pitch 1, volume 1 and 2D goes straight to its group's runtime
            // source; any other one-shot gets a pooled source of its own that can take those
            // settings.
            if (requireManual)
            {
               //will use the calculated clip length
               if (!playData.IsOneShot)
               {
                  Debug.LogError(
                     $"ClipID {clipID} uses loop that requires custom audio source (pitch!=1 or volume!=1) - Will create object to play the sound, but the object will remain!",
                     playData);
               }


               //need to create a fake queue
               //check free queue
               AudioSourceQueuedData data = null;
               // An empty pool creates a new source, from the 3D prefab or as a bare 2D child;
               // otherwise the oldest freed source is reused.
               if (FreeAudioSourceQueue.Count == 0)
               {
                  GameObject gameObj;
                  if (!playData.Is2D)
                  {
                     //3D
                     gameObj = Instantiate(Default3DSettingsAudioSourcePrefab, QueuedAudioSourceParent);
                     targetSource = gameObj.GetComponent<AudioSource>();
                  }
                  else
                  {
                     //2D
                     gameObj = new GameObject("PitchShiftAudioQueue");
                     targetSource = gameObj.AddComponent<AudioSource>();
                     gameObj.transform.SetParent(QueuedAudioSourceParent);
                  }

                  data = new AudioSourceQueuedData();
                  data.Source = targetSource;
                  data.CachedTransform = gameObj.transform;
               }
               else
               {
                  data = FreeAudioSourceQueue.Dequeue();
                  targetSource = data.Source;
               }

               if (!playData.Is2D && !useSpecificPosition)
               {
                  Debug.LogError(
                     $"AudioClipPlayData  \"{playData.name}\" using 3D sound without specified AudioSource or specific position - Will create object at (0,0,0) to play the sound",
                     playData);
               }

               if (useSpecificPosition)
               {
                  data.CachedTransform.position = specificPosition;
               }

               // Stamps the real-time end from the clip length, or now for a null clip, and
               // enqueues the entry so Update returns it to the pool. Example: a 2 s clip started
               // at time 10 is free from 12.
               data.TimeWhenDone = Time.realtimeSinceStartup + (clip != null ? clip.length : 0f);
               PlayingAudioSourcesQueue.Enqueue(data);
            }
            else
            {
               // The runtime source is chosen by mixer group ID; isFullyHandled skips the setup
               // below, so that source's own settings are left as they are.
               var targetRuntime = GetAudioSourceRuntimeByID(groupID);
               if (playData.IsOneShot)
                  targetRuntime.PlayOneShot(clip);
               else
                  targetRuntime.Play(clip);

               isFullyHandled = true;
               targetSource = targetRuntime.AudioSource;
            }
         }
      }

      // Applies play data to caller-supplied, new shared or pooled sources; loop is the inverse of
      // IsOneShot.
      if (targetSource != null && !isFullyHandled)
      {
         targetSource.spatialBlend = playData.SpatialBlend;
         targetSource.outputAudioMixerGroup = group;
         targetSource.pitch = pitch;
         targetSource.volume = playData.Volume;
         targetSource.loop = !playData.IsOneShot;
         
         if (playData.IsOneShot)
            targetSource.PlayOneShot(clip);
         else
         {
            targetSource.clip = clip;
            targetSource.Play();
         }
      }

      return targetSource;
   }


   //Null specific audiosource,
   public AudioSource PlayClip(AudioClipPlayData playData, Vector3 specificPosition)
   {
      // With UseIndices, a DataPackIndex of -1 indexes the flat cached clip list and any other
      // value picks that pack's list; the group is also taken by index. This overload always
      // passes the position, which only pooled sources use.
      if (playData.UseIndices)
      {
         Debug.LogError($"Using Audio Indices!");
         AudioClipData data;
         //find 
         if (playData.DataPackIndex == -1)
         {
            data = AudioDataManager.Instance.CachedAllAudioClipData[playData.ClipIndex];
         }
         else
         {
            data = AudioDataManager.Instance.AudioClipDataPackList[playData.DataPackIndex].ClipList[
               playData.ClipIndex];
         }

         AudioMixerDataManager.AudioMixerGroupData groupData =
            AudioMixerDataManager.Instance.AudioMixerGroupDataList[playData.AudioMixerGroupIndex];

         return PlayClipFull(data.ID, data.GetClip(), groupData.Group, groupData.ID, playData, true, specificPosition,
            null);
      }
      else
      {
         AudioClip clip = AudioDataManager.Instance.GetAudioClipByID(playData.ClipID, playData.DataPackID);
         AudioMixerDataManager.AudioMixerGroupData groupData =
            AudioMixerDataManager.Instance.GetAudioMixerGroupDataByID(playData.AudioMixerGroupID);
         return PlayClipFull(playData.ClipID, clip, groupData.Group, groupData.ID, playData, true, specificPosition, null);
      }
   }
   
   /// <summary>
   /// Same resolution as the position overload but with no position, so a reused pooled 3D source
   /// stays where its object already is.
   /// </summary>
   public AudioSource PlayClip(AudioClipPlayData playData, AudioSource specificAudioSource = null)
   {
      if (playData.UseIndices)
      {
         Debug.LogError($"Using Audio Indices!");
         AudioClipData data;
         //find 
         if (playData.DataPackIndex == -1)
         {
            data = AudioDataManager.Instance.CachedAllAudioClipData[playData.ClipIndex];
         }
         else
         {
            data = AudioDataManager.Instance.AudioClipDataPackList[playData.DataPackIndex].ClipList[
               playData.ClipIndex];
         }

         AudioMixerDataManager.AudioMixerGroupData groupData =
            AudioMixerDataManager.Instance.AudioMixerGroupDataList[playData.AudioMixerGroupIndex];

         return PlayClipFull(data.ID, data.GetClip(), groupData.Group, groupData.ID, playData, false, Vector3.zero,
            specificAudioSource);
      }
      else
      {
         AudioClip clip = AudioDataManager.Instance.GetAudioClipByID(playData.ClipID, playData.DataPackID);
         AudioMixerDataManager.AudioMixerGroupData groupData =
            AudioMixerDataManager.Instance.GetAudioMixerGroupDataByID(playData.AudioMixerGroupID);
         return PlayClipFull(playData.ClipID, clip, groupData.Group, groupData.ID, playData, false, Vector3.zero,
            specificAudioSource);
      }
   }

   /// <summary>
   /// Resolves the clip the same way as PlayClip and hands it to the music manager, bypassing the
   /// routing, the throttling and the CanPlaySounds check.
   /// </summary>
   public void PlayMusic(AudioClipPlayData playData)
   {
      if (playData.UseIndices)
      {
         //find 
         AudioClipData data;
         if (playData.DataPackIndex == -1)
         {
            data = AudioDataManager.Instance.CachedAllAudioClipData[playData.ClipIndex];
         }
         else
         {
            data = AudioDataManager.Instance.AudioClipDataPackList[playData.DataPackIndex].ClipList[
               playData.ClipIndex];
         }

         MusicManager.PlayMusic(data.GetClip(), playData);
      }
      else
      {
         AudioClip clip = AudioDataManager.Instance.GetAudioClipByID(playData.ClipID, playData.DataPackID);
         MusicManager.PlayMusic(clip, playData);
      }
   }

   /// <summary>
   /// Passes the crossfade time through unchanged, including the -1 default.
   /// </summary>
   public void CrossFadeMusic(AudioClipPlayData playData, float crossfadeTime = -1f)
   {
      if (playData.UseIndices)
      {
         //find 
         AudioClipData data;
         if (playData.DataPackIndex == -1)
         {
            data = AudioDataManager.Instance.CachedAllAudioClipData[playData.ClipIndex];
         }
         else
         {
            data = AudioDataManager.Instance.AudioClipDataPackList[playData.DataPackIndex].ClipList[
               playData.ClipIndex];
         }

         MusicManager.CrossFadeMusic(data.GetClip(), playData, crossfadeTime);
      }
      else
      {
         AudioClip clip = AudioDataManager.Instance.GetAudioClipByID(playData.ClipID, playData.DataPackID);
         MusicManager.CrossFadeMusic(clip, playData, crossfadeTime);
      }
   }


   /// <summary>
   /// setToSave only updates the in-memory dictionary; persisting still needs Save.
   /// </summary>
   public void SetAudioMixerGroupVolumeByID(string groupID, float value, bool setToSave)
   {
      //saves
      if (setToSave)
         SetSavedAudioVolume(groupID, value);

      AudioMixerDataManager.Instance.SetAudioMixerGroupVolumeByID(groupID, value);
   }

   /// <summary>
   /// isFromMixer reads the live mixer value; otherwise it reads the saved value, which may write a
   /// default back.
   /// </summary>
   public float GetAudioMixerGroupVolumeByID(string groupID, bool isFromMixer)
   {
      if (isFromMixer)
         return AudioMixerDataManager.Instance.GetAudioMixerGroupVolumeByID(groupID);

      return TryGetSavedAudioVolume(groupID);
   }

   public bool HasAudioMixerGroupDataWithID(string id)
   {
      return AudioMixerDataManager.Instance.HasAudioMixerGroupDataWithID(id);
   }

   /// <summary>
   /// Stops and clears the default and every named runtime source, then stops each playing pooled
   /// source and returns it to the free queue. Shared looping sources and their request counts are
   /// not touched.
   /// </summary>
   public void StopAllAudioSources()
   {
      DefaultAudioSourceRuntime.Stop(true);
      for (int i = 0; i < AudioSourceRuntimeList.Count; i++)
      {
         AudioSourceRuntimeList[i].Stop(true);
      }

      while (PlayingAudioSourcesQueue.Count > 0)
      {
         var data = PlayingAudioSourcesQueue.Dequeue();
         data.Stop(true);
         FreeAudioSourceQueue.Enqueue(data);
      }
   }
   
   /// <summary>
   /// Pool entry: the source, its transform for positioning and the real time at which its clip
   /// ends.
   /// </summary>
   private class AudioSourceQueuedData
   {
      public float TimeWhenDone;
      public AudioSource Source;
      public Transform CachedTransform;


      public void Stop(bool removeClip = false)
      {
         Source.Stop();
         if(removeClip)
            Source.clip = null;
      }
   }
}
