/*
 * Serves per-biome camera distance settings from a single asset loaded from Resources. The first
 * access through Instance loads the asset, and every access runs Initialize, which builds the
 * lookup dictionary from the serialized list only once. GetCameraData then chooses between the
 * default entry, a matching biome entry and the unknown-biome entry, depending on the id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Belvaren;


[CreateAssetMenu(fileName = "CameraSettingsDataManager", menuName = "Settings/Camera Settings Data Manager")]
public class CameraSettingsDataManager : ScriptableObject
{
    private const string RESOURCE_NAME = "CameraSettingsDataManager";

    /// <summary>
    /// Cached after the first Resources.Load, so later accesses reuse the same asset object.
    /// </summary>
    private static CameraSettingsDataManager _instance;
    
    
    [SerializeField]
    private List<BiomeCameraData> _biomeCameraData = new List<BiomeCameraData>();
    
    [SerializeField]
    private BiomeCameraData _defaultCameraData;
    
    [SerializeField]
    private BiomeCameraData _unknownBiomeCameraData;

    
    /// <summary>
    /// Not saved with the asset; it is rebuilt at runtime from _biomeCameraData.
    /// </summary>
    [NonSerialized]
    private Dictionary<string, BiomeCameraData> _perBiomeCameraData;
    
    
    [NonSerialized]
    private bool _initialized;

    
    public float ZCacheDefaultCameraAspect = 16.0f / 9.0f;
    public float ZCacheLimitedCameraAspect = 16.0f / 9.0f;


    public static CameraSettingsDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<CameraSettingsDataManager>(RESOURCE_NAME);
            }

            
            // Initialize is called on every access, but its flag makes all calls after the first
            // return at once.
            _instance.Initialize();

            return _instance;
        }
    }


    public void Initialize()
    {
        if (_initialized)
        {
            return;
        }

        // The flag is set before the dictionary is built, so each loaded instance builds its
        // dictionary once.
        _initialized = true;

        _perBiomeCameraData = new Dictionary<string, BiomeCameraData>();
        for (int i = 0; i < _biomeCameraData.Count; i++)
        {
            // Dictionary.Add throws on a duplicate key, so each BiomeID in the list must be
            // unique.
            _perBiomeCameraData.Add(_biomeCameraData[i].BiomeID, _biomeCameraData[i]);
        }
    }
    
    
    /// <summary>
    /// A null id returns the default data. An id that is found returns its own entry. Any other id,
    /// such as one missing from the list, returns the unknown-biome data.
    /// </summary>
    public static BiomeCameraData GetCameraData(string biomeId)
    {
        if (biomeId == null)
        {
            return Instance._defaultCameraData;
        }

        BiomeCameraData cameraData;
        if (Instance._perBiomeCameraData.TryGetValue(biomeId, out cameraData))
        {
            return cameraData;
        }
        else
        {
            return Instance._unknownBiomeCameraData;
        }
    }


    
    [Serializable]
    public struct BiomeCameraData
    {
        public string BiomeID;
        public float CameraDistance;
    }
}
