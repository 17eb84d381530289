using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
 
[CreateAssetMenu(menuName = "Data/Audio/AudioClipPlayData", fileName = "AudioClipPlayData")]
public class AudioClipPlayData : ScriptableObject, IAudioGroupID
{
    [Header("Spatial Blend - 0 is 2D, 1 is 3D")]
    [Range(0.0f, 1.0f)]
    public float SpatialBlend = 0.0f;
    public bool UseRandomPitch = false;

    public bool Is2D { get { return SpatialBlend <= 0.0f; } }

    public float FinalPitch { get { return UseRandomPitch ? PitchRange.Random() : Pitch; } }

    #region IAudioGroupID implementation

    [Header("DO NOT EDIT - Stored Indices")]
    public bool UseIndices = false;

    public string GetAudioGroupID()
    {
        return AudioMixerGroupID;
    }

    public void SetAudioGroupID(string id)
    {
        AudioMixerGroupID = id;
    }

    #endregion

    [Header("Clip Identification")]
    public string ClipID = "$Invalid";
    public string DataPackID = "$Invalid";

    [Header("Output Audio Specification")]
    public string AudioMixerGroupID = "$Invalid";

    [Header("IsOneShot - Loop if false")]
    public bool IsOneShot = true;

    [Range(0.0f, 1.0f)]
    public float Volume = 1.0f;

    [Header("Pitch - 1 is default, frequency multiplier")]
    [Range(-3.0f, 3.0f)]
    public float Pitch = 1.0f;

    [Tooltip("Use -3,3 range")]
    public Vector2 PitchRange = new Vector2(1.0f, 1.0f);

    public bool CheckAudioMixerGroupValidity()
    {
        if (!AudioRuntimeManager.Instance.HasAudioMixerGroupDataWithID(AudioMixerGroupID))
        {
            Debug.LogError("The scriptable object " + name + " has invalid AudioMixerGroupID \"" + AudioMixerGroupID + "\" and will be played through the default group.", this);
            return false;
        }

        return true;
    }

    public AudioSource PlayClip(Vector3 specificPosition)
    {
        if (SpatialBlend <= 0.0f)
        {
            return AudioRuntimeManager.Instance.PlayClip(this);
        }

        return AudioRuntimeManager.Instance.PlayClip(this, specificPosition);
    }

    public AudioSource PlayClip(AudioSource specificAudioSource = null)
    {
        return AudioRuntimeManager.Instance.PlayClip(this, specificAudioSource);
    }

    public void StopShared()
    {
        AudioRuntimeManager.Instance.StopShared(this);
    }

    public void PlayMusic()
    {
        AudioRuntimeManager.Instance.PlayMusic(this);
    }

    public void CrossFadeMusic(float crossfadeTime = -1f)
    {
        AudioRuntimeManager.Instance.CrossFadeMusic(this, crossfadeTime);
    }

    public int ClipIndex = -1;
    public int DataPackIndex = -1;
    public int AudioMixerGroupIndex = -1;

    public void PrepareCachedData()
    {
        AudioDataManager.Instance.PrepareCachedData();
        AudioMixerDataManager.Instance.PrepareCachedData(true);
    }

    public void CacheIndicesPrepared()
    {
        PrepareCachedData();
        CacheIndices();
    }

    public void CacheIndices()
    {
        // From data base managers that have prepared data
        if (UseDataPack)
        {
            DataPackIndex = AudioDataManager.Instance.CachedAudioClipDataPackIDList.IndexOf(DataPackID);
            if (DataPackIndex != -1)
            {
                ClipIndex = AudioDataManager.Instance.CachedAudioClipIDsOverDataPacks[DataPackIndex].List.IndexOf(ClipID);
            }
        }
        else
        {
            DataPackIndex = -1;
            ClipIndex = AudioDataManager.Instance.CachedAllAudioClipIDs.IndexOf(ClipID);
        }

        AudioMixerGroupIndex = AudioMixerDataManager.Instance.CachedAudioMixerGroupIDList.IndexOf(AudioMixerGroupID);

        UseIndices = true;
    }

    public bool UseDataPack = false;
    public bool HasValidMixerGroup()
    {
        return AudioMixerDataManager.Instance.HasAudioMixerGroupDataWithID(AudioMixerGroupID);
    }

    public bool HasValidDataPackID()
    {
        return AudioDataManager.Instance.HasAudioClipDataPack(DataPackID);
    }

    public bool HasValidAudioClipDataID()
    {
        return AudioDataManager.Instance.HasAudioClipData(ClipID, DataPackID);
    }
}
