/*
 * Plays the shared "turned on" or "turned off" menu clip each time the attached horizontal
 * selector changes state. Both clips are cached and the listener is added on first enable.
 */
using UnityEngine;

[RequireComponent(typeof(UIHorizontalSelector))]
public class AudioUIHorizontalSelector : PoolSpawnedMonoBehaviour
{
    private AudioClipPlayData _playDataTurnedOn;
    private AudioClipPlayData _playDataTurnedOff;

    public UIHorizontalSelector UIHorizontalSelector;
    [Header("Use this for more than 2 selection degrees")]
    public bool AlwaysUseTurnedOn;

    private void Reset()
    {
        UIHorizontalSelector = GetComponent<UIHorizontalSelector>();
    }

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        _playDataTurnedOn = AudioUIDataManager.Instance.MenuOptionTurnedOnPlayData;
        _playDataTurnedOff = AudioUIDataManager.Instance.MenuOptionTurnedOffPlayData;
        UIHorizontalSelector.OnStateChange.AddListener(OnStateChangeListener);
    }

    private void OnStateChangeListener(int newState)
    {
        // Index 0 plays the turned-on clip and any other index plays turned-off, so index 1 plays
        // turned-off. With AlwaysUseTurnedOn set, every change plays turned-on, which suits
        // selectors with more than two positions.
        if (newState == 0 || AlwaysUseTurnedOn)
        {
            _playDataTurnedOn.PlayClip();
        }
        else
        {
            _playDataTurnedOff.PlayClip();
        }
    }
}
