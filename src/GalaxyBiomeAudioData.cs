/*
 * Asset that stores a galaxy biome's audio settings: gameplay music clip entries, an engagement
 * hold time, fade-in samples for each audio source, and custom environment zone data. It only
 * holds data for other code to read.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/BiomeData/GalaxyBiomeAudioData", fileName = "GalaxyBiomeAudioData")]
public class GalaxyBiomeAudioData : ScriptableObject
{

    public System.Collections.Generic.List<AudioClipPlayData> GameplayMusicACPDList = new System.Collections.Generic.List<AudioClipPlayData>();

    [Header("Custom Values")]
    public float PlayerEngagementPostEngageHoldTime = 5f;
    public System.Collections.Generic.List<AudioSourceActionSampleData> SampleData = new System.Collections.Generic.List<AudioSourceActionSampleData>();

    public System.Collections.Generic.List<AudioEnvironmentZoneManager.ZoneData> CustomZoneData = new System.Collections.Generic.List<AudioEnvironmentZoneManager.ZoneData>();


    /// <summary>
    /// One entry per audio source whose fade-in times are sampled; it is serializable so the
    /// asset's list can be edited inline.
    /// </summary>
    [Serializable]
    public class AudioSourceActionSampleData
    {
        [Header("Index (0=Base, 1=Explore, 2=Engage)")]
        public int AudioSourceIndex;
        [Header("FadeIn Time samples")]
        public System.Collections.Generic.List<float> FadeInTimeSamples = new System.Collections.Generic.List<float>();

    }

}
