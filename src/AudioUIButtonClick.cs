/*
 * Plays a sound when the attached Button is clicked. UsePositiveSound chooses between the shared
 * click clip and the menu cancel clip. The clip is read once on first enable, and
 * ForceUpdatePlayData reads it again after UsePositiveSound changes at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Button))]
public class AudioUIButtonClick : PoolSpawnedMonoBehaviour
{
    public Button UIButton;
    public bool UsePositiveSound = true;

    private AudioClipPlayData _playData;

    /// <summary>
    /// Reset runs in the editor and fills the button reference from the required Button component.
    /// </summary>
    private void Reset()
    {
        UIButton = GetComponent<Button>();
    }

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        if (UsePositiveSound)
        {
            _playData = AudioUIDataManager.Instance.ButtonClickPlayData;
        }
        else
        {
            _playData = AudioUIDataManager.Instance.MenuCancelPlayData;
        }
        
        UIButton.onClick.AddListener(OnButtonClickListener);
    }

    public void ForceUpdatePlayData()
    {
        if (UsePositiveSound)
        {
            _playData = AudioUIDataManager.Instance.ButtonClickPlayData;
        }
        else
        {
            _playData = AudioUIDataManager.Instance.MenuCancelPlayData;
        }
    }

    private void OnButtonClickListener()
    {
        _playData.PlayClip();
    }
}
