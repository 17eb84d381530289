/*
 * Plays the shared slider clip as a slider moves, using one of three modes chosen by SoundType at
 * first enable. BeginEndDrag hooks pointer down and up on the EventTrigger and plays on each. The
 * other two modes listen to value changes and space out playback with TimeThreshold against
 * unscaled time. CheckByThresholds sounds when the value crosses one of ThresholdCount equal
 * steps, and CheckByAccumulatedData sounds after a set amount of total movement. OnEachEnable
 * resets the tracking state, so movement from an earlier showing is not counted.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent (typeof (Slider))]
[RequireComponent(typeof(EventTrigger))]
public class AudioUISliderChangeValue : PoolSpawnedMonoBehaviour
{
    public Slider UISlider;
    public EventTrigger EventTrigger;
    public SliderSoundType SoundType;

    public float TimeThreshold = 0.1f;
    public float RelativeValueThreshold = 0.25f;
    public int ThresholdCount = 10;

    /// <summary>
    /// -1 marks that nothing has been seen yet. With _lastTime at -1, now minus _lastTime exceeds
    /// the threshold, so the first qualifying change always plays.
    /// </summary>
    private float _oldValue = -1;
    private float _lastTime = -1;

    private float _accumulatedValue;

    private int _oldThreshold;
    
    private AudioClipPlayData _playData;

    public enum SliderSoundType
    {
        BeginEndDrag,
        CheckByThresholds,
        CheckByAccumulatedData
    }

    private void Reset()
    {
        UISlider = GetComponent<Slider>();
        EventTrigger = GetComponent<EventTrigger>();
    }

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        _playData = AudioUIDataManager.Instance.SliderChangedValuePlayData;
        // SoundType is read only here, so changing it after first enable does not switch which
        // events are hooked.
        if (SoundType != SliderSoundType.BeginEndDrag)
        {
            UISlider.onValueChanged.AddListener(OnValueChangedListener);
        }
        else
        {
            EventTrigger.AddTrigger(EventTriggerType.PointerDown, BeginDragCallback);
            EventTrigger.AddTrigger(EventTriggerType.PointerUp, EndDragCallback);
        }
        
    }

    private void BeginDragCallback(BaseEventData data)
    {
        _lastTime = Time.unscaledTime;
        _oldValue = UISlider.value;
        _playData.PlayClip();
    }

    private void EndDragCallback(BaseEventData data)
    {
        _playData.PlayClip();
    }

    protected override void OnEachEnable()
    {
        base.OnEachEnable();
        _accumulatedValue = 0f;
        _oldValue = UISlider.value;
        // The starting step is rounded, while crossing checks floor. With 10 steps, a value of
        // 0.46 stores step 5 here even though it lies in floored step 4.
        _oldThreshold = Mathf.RoundToInt(_oldValue*ThresholdCount);
    }

    private void CheckByAccumulatedValue(float value)
    {
        float now = Time.unscaledTime;
        // Movement counts in both directions, so 0.2 to 0.3 to 0.25 adds up to 0.15.
        _accumulatedValue += Mathf.Abs(value - _oldValue);

        _oldValue = value;

        if (_accumulatedValue > RelativeValueThreshold && now - _lastTime > TimeThreshold)
        {
            _lastTime = now;
            _playData.PlayClip();
            // Subtracting the threshold instead of zeroing keeps the surplus, so 0.3 against 0.25
            // leaves 0.05. While the time gate blocks, movement keeps building and plays on the
            // first change after the gate opens.
            _accumulatedValue -= RelativeValueThreshold;
        }
    }

    private void CheckByThresholds(float value)
    {
        float now = Time.unscaledTime;
        bool crossedThreshold = false;
        int threshold = -1;

        // Moving up compares the step being entered, and moving down compares the step being left.
        // With 10 steps, 0.38 to 0.42 floors 3 to 4 and records step 4. Going back from 0.42 to
        // 0.38 leaves step 4, which equals the recorded step, so bouncing straight back over the
        // same boundary stays silent.
        if (value > _oldValue)
        {
            int oldFlooredThres = Mathf.FloorToInt(_oldValue * ThresholdCount);
            int newFlooredThres = Mathf.FloorToInt(value * ThresholdCount);
            if (newFlooredThres != oldFlooredThres && newFlooredThres != _oldThreshold)
            {
                threshold = newFlooredThres;
                crossedThreshold = true;
            }
        }
        else
        {
            int oldFlooredThres = Mathf.FloorToInt(_oldValue * ThresholdCount);
            int newFlooredThres = Mathf.FloorToInt(value * ThresholdCount);
            if (newFlooredThres != oldFlooredThres && oldFlooredThres != _oldThreshold)
            {
                threshold = oldFlooredThres;
                crossedThreshold = true;
            }
        }

        // Reaching exactly zero from above always counts as step 0, because 0.05 to 0 floors to 0
        // both times and would otherwise show no crossing.
        if (_oldValue > 0f && value == 0f)
        {
            threshold = 0;
            crossedThreshold = true;
        }

        // If the time gate blocks a crossing, _oldThreshold keeps its old value while _oldValue
        // still advances, so that crossing is dropped rather than replayed.
        if (crossedThreshold && now - _lastTime > TimeThreshold)
        {
            _playData.PlayClip();
            _lastTime = now;
            _oldThreshold = threshold;
        }

        _oldValue = value;
    }

    void OnValueChangedListener(float value)
    {
        if (SoundType == SliderSoundType.CheckByThresholds)
        {
            CheckByThresholds(value);
        }
        else if (SoundType == SliderSoundType.CheckByAccumulatedData)
        {
            CheckByAccumulatedValue(value);
        }
    }
}
