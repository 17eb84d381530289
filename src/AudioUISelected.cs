/*
 * Plays the shared selection clip when the element is selected by navigation or the pointer enters
 * it. Hover and keyboard or gamepad selection therefore sound the same.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AudioUISelected : PoolSpawnedMonoBehaviour, ISelectHandler, IPointerEnterHandler
{
    private AudioClipPlayData _playData;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        _playData = AudioUIDataManager.Instance.SelectedPlayData;
    }

    public void OnSelect(BaseEventData eventData)
    {
        _playData.PlayClip();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnSelect(eventData);
    }
}
