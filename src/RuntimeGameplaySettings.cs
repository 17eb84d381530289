/*
 * Keeps the player's adjustable gameplay options as one serializable object, persisted through
 * SaveLoadManager under a fixed key. The first access loads the saved copy or, failing that,
 * builds one from GameplaySettings defaults, so that asset must be loadable. Camera shake changes
 * are mapped through GameplaySettings.CameraShakeMinMax, announced through an event and saved. The
 * widget name toggle only raises its event.
 */
using System;
using UnityEngine;
using Belvaren.Data.GameplaySettings;

[Serializable]
public class RuntimeGameplaySettings
{
    private const string GlobalSettingsSaveKey = "RUNTIME_GLOBAL_GAMEPLAY_SETTINGS_KEY";

    private static RuntimeGameplaySettings _instance;

    public SafeEvent<float> OnUseCameraShakeChanged = new SafeEvent<float>();

    public float CameraAimFocusScaleNormalized;
    public float CameraAimFocusScaleValue;

    public float CameraShakeScaleNormalized;
    public float CameraShakeScaleValue;

    public SafeEvent<bool> OnShowPlayerWidgetNumberNameChanged = new SafeEvent<bool>();

    private bool _showPlayerWidgetNumberName;

    public bool ShowPickupTextEffects = true;

    [Header("Cinematic Usage")]
    public bool ShowGameplayUI = true;

    public bool InvokeInvulnerableOverrideEvent;

    /// <summary>
    /// Private, so within this class new instances come only from LoadSettings; every default is
    /// read from GameplaySettings.Instance.
    /// </summary>
    private RuntimeGameplaySettings()
    {
        Reset();
    }

    public static RuntimeGameplaySettings Instance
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
    /// The event fires only on an actual change, and the value is not saved here; persisting it
    /// takes a separate SaveSettings call.
    /// </summary>
    public bool ShowPlayerWidgetNumberName
    {
        get
        {
            return _showPlayerWidgetNumberName;
        }
        set
        {
            if (value != _showPlayerWidgetNumberName)
            {
                _showPlayerWidgetNumberName = value;
                OnShowPlayerWidgetNumberNameChanged.Invoke(_showPlayerWidgetNumberName);
            }
        }
    }

    /// <summary>
    /// Stores the normalized value and saves at once, with no equality check and no event.
    /// </summary>
    public void SetCameraAimFocusScaleNormalized(float value)
    {
        CameraAimFocusScaleNormalized = value;


        SaveSettings();
    }

    public void SetCameraShakeScaleNormalized(float value)
    {
        // Skipping equal values avoids redundant events and saves; 0.5 maps to 0.1 + 0.5 * 1.9 =
        // 1.05 with the default 0.1..2 range.
        if (value != CameraShakeScaleNormalized)
        {
            CameraShakeScaleNormalized = value;

            CameraShakeScaleValue = Mathf.Lerp(GameplaySettings.Instance.CameraShakeMinMax.x, GameplaySettings.Instance.CameraShakeMinMax.y, Mathf.Clamp01(CameraShakeScaleNormalized));

            OnUseCameraShakeChanged.Invoke(CameraShakeScaleValue);

            SaveSettings();
        }
    }

    /// <summary>
    /// Copies the normalized values from the defaults and recomputes the derived shake value; the
    /// aim focus value is not recomputed here.
    /// </summary>
    public void Reset()
    {
        CameraAimFocusScaleNormalized = GameplaySettings.Instance.CameraAimFocusScale;
        CameraShakeScaleNormalized = GameplaySettings.Instance.CameraShakeScale;
        CameraShakeScaleValue = Mathf.Lerp(GameplaySettings.Instance.CameraShakeMinMax.x, GameplaySettings.Instance.CameraShakeMinMax.y, Mathf.Clamp01(CameraShakeScaleNormalized));
        _showPlayerWidgetNumberName = GameplaySettings.Instance.ShowPlayerWidgetNumberName;
        ShowPickupTextEffects = GameplaySettings.Instance.ShowPickupTextEffects;
        ShowGameplayUI = GameplaySettings.Instance.ShowGameplayUI;
        InvokeInvulnerableOverrideEvent = GameplaySettings.Instance.InvokeInvulnerableOverrideEvent;
    }

    public static RuntimeGameplaySettings LoadSettings()
    {
        RuntimeGameplaySettings runtimeGameplaySettings = null;

        if (SaveLoadManager.Load<RuntimeGameplaySettings>(GlobalSettingsSaveKey, out runtimeGameplaySettings, false))
        {
            // A loaded copy always has ShowGameplayUI forced back on, so a UI that was hidden for
            // a cinematic and saved that way is not restored hidden.
            runtimeGameplaySettings.ShowGameplayUI = true;
        }
        else
        {
            runtimeGameplaySettings = new RuntimeGameplaySettings();
        }

        return runtimeGameplaySettings;
    }

    /// <summary>
    /// Always writes the shared Instance, loading it first if needed, never some other object the
    /// caller holds.
    /// </summary>
    public static void SaveSettings()
    {
        SaveLoadManager.Save(GlobalSettingsSaveKey, Instance);
    }
}

/// <summary>
/// A serializable pair of a type name and a draw flag.
/// </summary>
[Serializable]
public class GizmoClassData
{
    public string TypeName;
    public bool ShouldDraw;
}
