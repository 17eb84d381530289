/*
 * Sums active camera shakes each frame and writes the result to this transform's local position.
 * StartShake, by preset name or by preset, adds a Shake. Update advances every active shake by the
 * frame time, drops finished ones, scales shakes that are not on the camera by their distance,
 * clamps the total to StrengthCeiling and multiplies it by the settings scale. Any change to the
 * shake setting clears all active shakes, and a value of 0 also recenters the transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System; 

public class CameraShakeManager : MonoBehaviour
{
    private Transform _myTransform;

    // Singleton
    private static CameraShakeManager _instance;

    /// <summary>
    /// Cap on the summed offset before scaling; with the default 1, a sum of (0.8, 0.8, 0),
    /// magnitude about 1.13, is clamped to about (0.71, 0.71, 0).
    /// </summary>
    public float StrengthCeiling = 1; 
    /// <summary>
    /// Distance that maps to the end of StrengthDistanceFalloff: a source 5 units away evaluates
    /// the curve at 0.5, which the default curve turns into 0.5, and at 10 units it reaches the
    /// curve's end value 0.
    /// </summary>
    public float StrengthDistanceBase = 10;
    public AnimationCurve StrengthDistanceFalloff = AnimationCurve.EaseInOut(0, 1, 1, 0);

    public List<ShakePreset> ShakePresets = new List<ShakePreset>();
    private List<Shake> ActiveShakes = new List<Shake>();

    public static CameraShakeManager Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _myTransform = this.transform;
        _instance = this;
        RuntimeGameplaySettings.Instance.OnUseCameraShakeChanged.AddListener(OnUseCameraShakeChangedListener);
    }

    void OnUseCameraShakeChangedListener(float value)
    {
        // Any change discards running shakes; on 0 the transform is recentered as well, because
        // Update stops writing the position while the scale is 0.
        ActiveShakes.Clear();
        if (value == 0)
        {
            _myTransform.localPosition = Vector3.zero;
        }
    }

    void OnDestroy()
    {
        ShakePresets.Clear();
        ActiveShakes.Clear();
        _instance = null;       
        RuntimeGameplaySettings.Instance.OnUseCameraShakeChanged.RemoveListener(OnUseCameraShakeChangedListener);
    }

    /// <summary>
    /// Linear search by exact name, where the first match wins; an unknown name only logs a
    /// warning.
    /// </summary>
    public void StartShake(string shakePresetName, Vector3 position)
    {
        for (int i = 0; i < ShakePresets.Count; i++)
        {
            if (ShakePresets[i].Name.Equals(shakePresetName))
            {
                StartShake(ShakePresets[i],position);
                return; 
            }
        }

        Debug.LogWarning("Couldn't find shake preset with name " + shakePresetName); 
    }

    public void StartShake(string shakePresetName)
    {
        // Uses the camera's own world position, so unless the camera sits at the world origin the
        // shake takes the distance path, at distance 0.
        StartShake(shakePresetName, _myTransform.position);
    }

    public void StartShake(ShakePreset preset, Vector3 position)
    {
        // A position of exactly Vector3.zero marks the shake as on-camera and skips distance
        // falloff, so a source placed at the world origin is treated the same way.
        ActiveShakes.Add(new Shake(preset,position == Vector3.zero, position));
    }

    void Update()
    {
        if (RuntimeGameplaySettings.Instance.CameraShakeScaleValue > 0)
        {
            float dT = Time.deltaTime;

            Vector3 totalEffect = Vector3.zero;

            // Walks backward so RemoveAt doesn't shift entries not yet visited; a shake is removed
            // on the first frame after its duration has been reached.
            for (int i = ActiveShakes.Count - 1; i >= 0; i--)
            {
                if (ActiveShakes[i].CurrentDuration >= ActiveShakes[i].Preset.Duration)
                {
                    ActiveShakes.RemoveAt(i);
                    continue;
                }
                totalEffect += ApplyShake(ActiveShakes[i], dT);
            }

            totalEffect = Vector3.ClampMagnitude(totalEffect, StrengthCeiling);

            _myTransform.localPosition = totalEffect * RuntimeGameplaySettings.Instance.CameraShakeScaleValue;
        }
    }

    Vector3 ApplyShake(Shake shake, float deltaTime)
    {
        // Shake is a class, so this increment persists in ActiveShakes.
        shake.CurrentDuration += deltaTime;

        if (shake.ShakeOnCamera == true)
        {
            return shake.Value();
        }
        else
        {
            // Distance is measured from the camera's current position, so a moving camera changes
            // the falloff over the life of the shake.
            float distance = (shake.ShakeSourcePosition - _myTransform.position).magnitude;
            return shake.Value() * StrengthDistanceFalloff.Evaluate(distance / StrengthDistanceBase);
        }
    }

    public class Shake
    {
        public ShakePreset Preset;

        public bool ShakeOnCamera;

        public Vector3 ShakeSourcePosition;

        private Vector3 _finalStrengthBase; 

        /// <summary>
        /// Random phase of up to 2π, so shakes started in the same frame don't oscillate in step.
        /// </summary>
        public float StartOffset = UnityEngine.Random.value * 2 * Mathf.PI;

        private float _currentDuration = 0;

        public Shake(ShakePreset preset, bool shakeOnCamera, Vector3 shakeSourcePosition)
        {
            this.Preset = preset;
            this.ShakeOnCamera = shakeOnCamera;
            this.ShakeSourcePosition = shakeSourcePosition;
            this._finalStrengthBase = preset.BaseStrength;

            if (preset.RandomizeXYStrenght)
            {
                // Keeps the XY length of BaseStrength but points it in a random direction, with Z
                // left as authored; for example (3, 4, 1) becomes some (x, y, 1) with x² + y² =
                // 25.
                Vector2 circlePoint = UnityEngine.Random.insideUnitCircle.normalized * ((Vector2)preset.BaseStrength).magnitude;
                _finalStrengthBase.x = circlePoint.x;
                _finalStrengthBase.y = circlePoint.y;
            }
        }

        public float CurrentDuration
        {
            get
            {
                return _currentDuration;
            }
            set
            {
                _currentDuration = value;
            }
        }

        public Vector3 Value()
        {
            // Progress through the shake, from 0 to 1, used as the input to both falloff curves.
            float strengthFalloff = CurrentDuration / Preset.Duration;

            float frequency = this.Preset.FrequencyBase * Preset.FrequencyFalloff.Evaluate(strengthFalloff);
            Vector3 effect = Preset.StrengthFalloff.Evaluate(strengthFalloff) * _finalStrengthBase;

            // Sine of the elapsed time at the curve-scaled frequency; for example FrequencyBase 10
            // with a curve value of 1 gives 10 full swings per second, each axis moving between
            // plus and minus the curve-scaled strength.
            return effect * Mathf.Sin(frequency * Mathf.PI * 2 * CurrentDuration + this.StartOffset);
        }
    }

    /// <summary>
    /// Serializable so presets can be edited in the inspector list; Duration is measured in scaled
    /// frame time, in seconds.
    /// </summary>
    [Serializable]
    public struct ShakePreset
    {
        public string Name; 
        public float Duration; 

        public bool RandomizeXYStrenght;
        public Vector3 BaseStrength;
        public AnimationCurve StrengthFalloff;

        public float FrequencyBase;
        public AnimationCurve FrequencyFalloff;
    }
}
