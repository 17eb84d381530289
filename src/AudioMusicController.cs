/*
 * Switches between named music states, each a list of fade actions on AudioSources, and runs the
 * fades as coroutines. ChangeState finds the state by ID and skips actions whose source is already
 * fading with the same type and target or already sits at the target volume. For the rest it stops
 * any older fade on that source, then sets the volume instantly for zero durations or starts
 * AudioSourceCoroutine. _coroutiningAudioSourcesDict keeps the latest action per source, so a new
 * fade replaces an old one rather than running beside it. Default targets come from
 * GalaxyMusicRuntimeManager unless a custom volume is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioMusicController : MonoBehaviour
{
    [Header("Editing")]
    public AnimationCurve SharedEditCurve;

    public enum AudioSourceActionType
    {
        FadeIn,
        FadeOut
    }

    [Serializable]
    public class AudioSourceAction
    {
        public AudioSourceActionType ActionType;

        public bool UseFadeCurve;
        public AnimationCurve FadeCurve;
        public AudioSource AudioSource;

        [Header("-1 for default")]
        public float ToCustomVolume = -1f;

        public float Duration = 1f;

        /// <summary>
        /// Values are playback positions in seconds. SetTimeSample applies them to
        /// AudioSource.time, wrapped by the clip length.
        /// </summary>
        public List<float> TimeSamples = new List<float>();

        public float GetTargetVolume()
        {
            if (ToCustomVolume < 0f)
            {
                return ActionType == AudioSourceActionType.FadeOut ? 0f :
                    GalaxyMusicRuntimeManager.Instance.GetVolumeForAudioSource(AudioSource);
            }
            else
            {
                return ToCustomVolume;
            }
        }

        public bool UseSamples
        {
            get { return TimeSamples.Count > 0; }
        }

        public float RandomSample()
        {
            if (UseSamples)
            {
                // Integer Random.Range excludes the upper bound, so every index from 0 to Count-1
                // can be picked.
                return TimeSamples[UnityEngine.Random.Range(0, TimeSamples.Count)];
            }
            else
                return 0f;
        }
    }

    [Serializable]
    public class AudioSourceMultiState
    {
        public string StateID;
        public List<AudioSourceAction> Actions = new List<AudioSourceAction>();
    }

    public List<AudioSourceMultiState> States = new List<AudioSourceMultiState>();
    /// <summary>
    /// Maps each StateID to its index in States.
    /// </summary>
    private Dictionary<string, int> _stateDict = new Dictionary<string, int>();

    [Serializable]
    public class AudioSourceActionCoroutineData
    {
        public AudioSourceAction Action;
        public Coroutine Coroutine;
        /// <summary>
        /// Set when a fade finishes or when a source is found already at its target.
        /// </summary>
        public bool IsDone = false;
    }

    private Dictionary<AudioSource, AudioSourceActionCoroutineData> _coroutiningAudioSourcesDict =
        new Dictionary<AudioSource, AudioSourceActionCoroutineData>();

    public string CurrentStateID = string.Empty;

    public void BuildStateDictionary()
    {
        // The dictionary is rebuilt only when the count differs, so renaming IDs without changing
        // the count is not picked up. Add throws on duplicate StateIDs.
        if (_stateDict == null || _stateDict.Keys.Count != States.Count)
        {
            if (_stateDict == null)
            {
                _stateDict = new Dictionary<string, int>();
            }
            else
            {
                _stateDict.Clear();
            }

            for (int i = 0; i < States.Count; i++)
            {
                _stateDict.Add(States[i].StateID, i);
            }
        }
    }

    public AudioSourceMultiState GetStateByID(string id)
    {
        BuildStateDictionary();

        if (_stateDict.ContainsKey(id))
        {
            return States[_stateDict[id]];
        }
        return null;
    }

    private float DeltaTime
    {
        get { return Time.deltaTime; }
    }

    public void ChangeState(string id)
    {
        // Re-entering the current state is refused, so replaying a state's fades requires
        // switching to another state first.
        if (id == CurrentStateID)
        {
            Debug.LogWarning("Prevented going to the same state \"" + id + "\"");
            return;
        }

        AudioSourceMultiState state = GetStateByID(id);
        if (state != null)
        {
            CurrentStateID = id;

            for (int i = 0; i < state.Actions.Count; i++)
            {
                AudioSourceAction action = state.Actions[i];
                bool executeAction = true;

                bool isPreviouslyCoroutining = false;

                if (_coroutiningAudioSourcesDict.ContainsKey(action.AudioSource))
                {
                    isPreviouslyCoroutining = true;

                    // Both target volumes are evaluated now, so a default FadeIn target follows
                    // the current GalaxyMusicRuntimeManager value.
                    if (_coroutiningAudioSourcesDict[action.AudioSource].Action.ActionType == action.ActionType &&
                        _coroutiningAudioSourcesDict[action.AudioSource].Action.GetTargetVolume() ==
                        action.GetTargetVolume())
                    {
                        // They're trying to go to a new state (executeAction) but they're already
                        // coroutining in the same state (has the same volume target and action type)
                        // Don't execute for a performance boost

                        executeAction = false;
                    }
                }

                if (executeAction)
                {
                    // Check if the audio sources are already in the state (meaning they won't coroutine at all)
                    // Don't execute for a performance boost
                    float targetVolume = action.GetTargetVolume();
                    // Only an exactly equal volume skips the fade.
                    if (action.AudioSource.volume == targetVolume)
                    {
                        executeAction = false;
                        if (isPreviouslyCoroutining)
                        {
                            // A running fade toward a different target is halted, and a done entry
                            // records this action for later comparisons.
                            if (_coroutiningAudioSourcesDict[action.AudioSource].Coroutine != null)
                            {
                                StopCoroutine(_coroutiningAudioSourcesDict[action.AudioSource].Coroutine);
                            }

                            AudioSourceActionCoroutineData doneData = new AudioSourceActionCoroutineData();
                            doneData.Action = action;
                            doneData.IsDone = true;
                            _coroutiningAudioSourcesDict[action.AudioSource] = doneData;
                        }
                    }
                }

                if (executeAction)
                {
                    // Save the coroutining data
                    AudioSourceActionCoroutineData coroutineData = new AudioSourceActionCoroutineData();
                    coroutineData.Action = action;
                    coroutineData.IsDone = false;
                    if (!isPreviouslyCoroutining)
                    {
                        _coroutiningAudioSourcesDict.Add(action.AudioSource, coroutineData);
                    }
                    else
                    {
                        // Stop the coroutine first
                        if (_coroutiningAudioSourcesDict[action.AudioSource].Coroutine != null)
                        {
                            StopCoroutine(_coroutiningAudioSourcesDict[action.AudioSource].Coroutine);
                        }

                        _coroutiningAudioSourcesDict[action.AudioSource] = coroutineData;
                    }

                    // A duration of 0 or less applies the target at once; the entry keeps no
                    // coroutine and IsDone stays false.
                    if (action.Duration <= 0f)
                    {
                        action.AudioSource.volume = action.GetTargetVolume();
                        if (action.UseSamples)
                        {
                            SetTimeSample(action.AudioSource, action.RandomSample());
                        }
                    }
                    else
                    {
                        // And start the new one
                        coroutineData.Coroutine = StartCoroutine(AudioSourceCoroutine(action));
                    }
                }
            }
        }
    }

    public void SetTimeSample(AudioSource source, float timeSample)
    {
        // Make sure the timeSample is between 0 and the total clip length, if clip is not null
        if (source.clip != null)
        {
            timeSample = Mathf.Repeat(timeSample, source.clip.length);
        }

        // Sets the position in seconds. For example, 130 on a 60-second clip wraps to 10.
        source.time = timeSample;
    }

    private IEnumerator AudioSourceCoroutine(AudioSourceAction action)
    {
        if (action.UseSamples)
        {
            SetTimeSample(action.AudioSource, action.RandomSample());
        }

        // The fade starts from the current volume, so an interrupted fade continues from wherever
        // it stopped.
        float startValue = action.AudioSource.volume;
        float endValue = action.GetTargetVolume();

        float t = 0f;

        while (t < action.Duration)
        {
            // Example: with Duration 2 and t 0.5, the progress is 0.25 before the optional curve
            // reshapes it.
            float sampleT = t / action.Duration;

            if (action.UseFadeCurve)
            {
                sampleT = action.FadeCurve.Evaluate(sampleT);
            }

            action.AudioSource.volume = Mathf.Lerp(startValue, endValue, sampleT);

            // Time advances after the volume is set, so the first frame uses 0 and the loop never
            // reaches 1. The volume is then set exactly to the end value below.
            t += DeltaTime;

            yield return null;
        }

        action.AudioSource.volume = endValue;

        // The entry still belongs to this action, because every replacement stops this coroutine
        // first.
        _coroutiningAudioSourcesDict[action.AudioSource].IsDone = true;
    }
}
