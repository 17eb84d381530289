/*
 * Plays the shared remap-control clip whenever ExecutePlay is called, using the clip cached at
 * Start.
 */
using UnityEngine;

public class AudioUIRemapControl : MonoBehaviour
{
    private AudioClipPlayData _playData;

    private void Start()
    {
        _playData = AudioUIDataManager.Instance.RemapControlPlayData;
    }

    public void ExecutePlay()
    {
        _playData.PlayClip();
    }
}
