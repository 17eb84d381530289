/*
 * Plays the shared turned-on clip when the attached Toggle becomes checked and the turned-off clip
 * when it becomes unchecked. The clips are cached and the listener added on first enable.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Toggle))]
public class AudioUIToggle : PoolSpawnedMonoBehaviour
{
    public Toggle Toggle;
    
    private AudioClipPlayData _playDataOn;
    private AudioClipPlayData _playDataOff;

    /// <summary>
    /// Reset runs in the editor and fills the toggle reference from the required Toggle component.
    /// </summary>
    private void Reset()
    {
        Toggle = GetComponent<Toggle>();
    }

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        _playDataOn = AudioUIDataManager.Instance.MenuOptionTurnedOnPlayData;
        _playDataOff = AudioUIDataManager.Instance.MenuOptionTurnedOffPlayData;
        Toggle.onValueChanged.AddListener(OnValueChangedListener);
    }

    private void OnValueChangedListener(bool value)
    {
        if (value)
        {
            _playDataOn.PlayClip();
        }
        else
        {
            _playDataOff.PlayClip();
        }
    }
}
