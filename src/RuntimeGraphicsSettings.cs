/*
 * Holds the current gamma as a serializable singleton saved under its own key; when no save loads,
 * it starts from GraphicsSettings.DefaultGamma.
 */
using System;
using UnityEngine;

[Serializable]
public class RuntimeGraphicsSettings
{
    private const string GlobalSettingsSaveKey = "RUNTIME_GLOBAL_GRAPHICS_SETTINGS_KEY";

    private static RuntimeGraphicsSettings _instance;

    public SafeEvent<float> OnGammaChanged = new SafeEvent<float>();

    protected float _gamma;

    /// <summary>
    /// Reads GraphicsSettings.Instance, so that asset must load before the first new instance is
    /// built.
    /// </summary>
    public RuntimeGraphicsSettings()
    {
        _gamma = GraphicsSettings.Instance.DefaultGamma;
    }

    public static RuntimeGraphicsSettings Instance
    {
        get 
        {
            if (_instance == null)
            {
                _instance = LoadSettings();
            }

            return _instance;
        }
    }

    /// <summary>
    /// The change is logged and broadcast through OnGammaChanged only when the value differs, and
    /// setting gamma does not save it.
    /// </summary>
    public float Gamma
    {
        get { return _gamma; }
        set
        {
            if (_gamma != value)
            {
                Debug.Log("Gamma from " + _gamma + " to " + value);
                _gamma = value;
                OnGammaChanged.Invoke(_gamma);
            }
        }
    }

    /// <summary>
    /// Both directions clamp to the configured range: with -1.2..2, normalized 0.5 sets gamma 0.4,
    /// and a gamma of 3 reads back as 1.
    /// </summary>
    public float GammaNormalized
    {
        get { return Mathf.InverseLerp(GraphicsSettings.Instance.GammaRange.x, GraphicsSettings.Instance.GammaRange.y, _gamma); }
        set { Gamma = Mathf.Lerp(GraphicsSettings.Instance.GammaRange.x, GraphicsSettings.Instance.GammaRange.y, value); }
    }

    public static RuntimeGraphicsSettings LoadSettings()
    {
        RuntimeGraphicsSettings runtimeGraphicsSettings = null;

        if (SaveLoadManager.Load<RuntimeGraphicsSettings>(GlobalSettingsSaveKey, out runtimeGraphicsSettings, false))
        {
            return runtimeGraphicsSettings;
        }

        return new RuntimeGraphicsSettings();
    }

    public static void SaveSettings()
    {
        SaveLoadManager.Save(GlobalSettingsSaveKey, Instance);
    }
}
