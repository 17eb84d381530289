/*
 * Plays a set of ambient clips on child AudioSources and fades one shared volume scale toward a
 * target. On first enable it caches the world position and an inverse squared radius from the
 * circle collider, then creates one child AudioSource per PlayDataList entry. StartPlaying pairs
 * each source with the PlayDataList entry at the same index. Later calls resume from the sample
 * positions that StopPlaying saved. Update eases CurrentVolume toward TargetVolume at VolumeSpeed
 * per second and pushes it to every source. GetVolumeFactor gives callers a 0 to 1 falloff
 * measured from the cached centre.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AudioAmbienceZone : PoolSpawnedMonoBehaviour
{
    [Header("Edit-Time")]
    public CircleCollider2D CircleCollider;
    public List<AudioClipPlayData> PlayDataList = new List<AudioClipPlayData>();

    [Header("Volume")]
    public float TargetVolume;
    /// <summary>
    /// Volume units per second, so at 0.2 a full fade from 0 to 1 takes five seconds.
    /// </summary>
    public float VolumeSpeed = 0.2f;
    /// <summary>
    /// Scale last pushed to the sources; each source multiplies it by its own clip volume.
    /// </summary>
    public float CurrentVolume;

    [Header("3D Settings")]
    public bool OverrideAudioSourceMaxDistance;
    public float AudioSourceMaxDistance = 18f;

    [Header("Run-Time")]
    public List<AudioSourcePlayDataPack> RuntimeAudioSourcePlayDataPackList =
        new List<AudioSourcePlayDataPack>();

    /// <summary>
    /// Set by the first StartPlaying; after that, calls resume the sources instead of assigning
    /// clips again.
    /// </summary>
    private bool _isFirstStartPlaying;
    private Vector2 _position;
    /// <summary>
    /// Holds 1/r² so GetVolumeFactor needs neither a square root nor a division.
    /// </summary>
    private float _invRadiusSquared;
    
    private void Reset()
    {
        CircleCollider = GetComponent<CircleCollider2D>();
    }

    public float GetVolumeFactor(Vector2 position)
    {
        // Falloff uses squared distance: with r = 4 (inverse 1/16), a point 2 units away gives 1 -
        // 4/16 = 0.75, and any point at or beyond r gives 0. The centre is the position cached on
        // first enable, so later movement of the zone is not followed.
        return Mathf.Clamp01(1f - (position - _position).sqrMagnitude * _invRadiusSquared);
    }
    
    public void SetTargetVolume(float volume)
    {
        TargetVolume = volume;
    }
    
    private void Update()
    {
        // Once the snap branch makes the two values exactly equal, no work is done until
        // SetTargetVolume changes the target.
        if (TargetVolume != CurrentVolume)
        {
            // Move toward
            float difference = TargetVolume - CurrentVolume;
            float sign = Mathf.Sign(difference);
            float rateOverTime = VolumeSpeed * Time.deltaTime;

            float deltaVolume = sign * rateOverTime;
            // Example: VolumeSpeed 0.2 and deltaTime 0.02 give a step of 0.004. If only 0.003
            // remains, the step would overshoot, so the volume snaps to the target.
            if (Mathf.Abs(deltaVolume) > Mathf.Abs(TargetVolume - CurrentVolume))
            {
                // Snap
                CurrentVolume = TargetVolume;
            }
            else
            {
                CurrentVolume += deltaVolume;
            }

            // Update all audio sources
            for (int n = 0; n < RuntimeAudioSourcePlayDataPackList.Count; n++)
            {
                // SetVolumeScale multiplies by the pack's PlayData volume, and the first
                // StartPlaying assigns that PlayData.
                RuntimeAudioSourcePlayDataPackList[n].SetVolumeScale(CurrentVolume);
            }
        }
    }

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        _position = transform.position;

        if (CircleCollider == null)
        {
            Debug.LogError("Circle Collider is null!", gameObject);
            // Falls back to treating the radius as 1 for the falloff.
            _invRadiusSquared = 1f;
        }
        else
        {
            var lossyScale = transform.lossyScale;
            float r = CircleCollider.radius;
            // The larger scale axis is used, so a radius of 2 with scale (3, 1) gives r = 6.
            r *= Mathf.Max(lossyScale.x, lossyScale.y);

            if (r <= 0f)
            {
                // Keeps the later 1/(r*r) from dividing by zero or using a negative radius.
                r = 1f;
                Debug.LogError("Radius is <= 0, setting to 1. Fix scale or circle collider radius", gameObject);
            }

            _invRadiusSquared = 1f / (r * r);
        }

        // Sources are built here, once, on the first enable.
        CreateAudioSources();
    }

    public void CreateAudioSources()
    {
        var parent = transform;
        for (int i = 0; i < PlayDataList.Count; i++)
        {
            var data = PlayDataList[i];
            var gameObject = new GameObject("Audio Source " + data.name);
            gameObject.transform.SetParent(parent);
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;

            var pack = new AudioSourcePlayDataPack();
            pack.AudioSource = gameObject.AddComponent<AudioSource>();
            // Without the override, the source's max distance comes from GalaxyHexDataManager's
            // outer radius.
            pack.AudioSource.maxDistance =
                OverrideAudioSourceMaxDistance
                    ? AudioSourceMaxDistance
                    : GalaxyHexDataManager.Instance.HexCellDecoratorOuterRadius;
            
            RuntimeAudioSourcePlayDataPackList.Add(pack);
        }
    }

    public void StartPlaying()
    {
        if (!_isFirstStartPlaying)
        {
            _isFirstStartPlaying = true;
            for (int i = 0; i < RuntimeAudioSourcePlayDataPackList.Count; i++)
            {
                // The first call hands each pack the PlayDataList entry at the same index and
                // applies it to the source.
                RuntimeAudioSourcePlayDataPackList[i].Play(PlayDataList[i]);
            }
        }
        else
        {
            for (int i = 0; i < RuntimeAudioSourcePlayDataPackList.Count; i++)
            {
                // Resumes at the TimeSamples saved by Stop, which is 0 if Stop was never called.
                RuntimeAudioSourcePlayDataPackList[i].Play();
            }
        }
    }
    
    public void StopPlaying()
    {
        for (int i = 0; i < RuntimeAudioSourcePlayDataPackList.Count; i++)
        {
            RuntimeAudioSourcePlayDataPackList[i].Stop();
        }
    }

    [Serializable]
    public class AudioSourcePlayDataPack
    {
        public AudioSource AudioSource;
        public AudioClipPlayData PlayData;
        /// <summary>
        /// Sample position saved by Stop and restored by the parameterless Play.
        /// </summary>
        public int TimeSamples;

        public void Play(AudioClipPlayData playData)
        {
            PlayData = playData;
            playData.PlayClip(AudioSource);
            AudioSource.Play();
        }

        public void Play()
        {
            AudioSource.timeSamples = TimeSamples;
            AudioSource.Play();
        }

        public void Stop()
        {
            TimeSamples = AudioSource.timeSamples;
            AudioSource.Stop();
        }

        public void SetVolumeScale(float volumeScale)
        {
            // Final volume is the zone scale times the clip volume, for example 0.5 × 0.8 = 0.4.
            AudioSource.volume = volumeScale * PlayData.Volume;
        }
    }
}
