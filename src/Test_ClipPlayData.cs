/*
 * Editor-callable helpers that read audio manager singletons and play every one-shot entry in
 * PlayDataList, with an option to null the list entries on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class Test_ClipPlayData : MonoBehaviour {
  public bool UseNullingOnDestroy;

  public List<AudioClipPlayData> PlayDataList = new List<AudioClipPlayData>();

  public void UseAudioDataManagerInstance() {
    Debug.Log(AudioDataManager.Instance.ShouldLogPlayClip);
  }
  public void UseAudioRuntimeManagerInstance() {
    Debug.Log(AudioRuntimeManager.Instance.AllowedTimeSinceLastOneShot);
  }
  public void PlayAll() {
    for (int i = 0; i < PlayDataList.Count; i++) {
      if (PlayDataList[i].IsOneShot) {
        // Entries that are not one-shot are skipped.
        PlayDataList[i].PlayClip(null);
      }
    }
  }

  private void OnDestroy() {
    if (UseNullingOnDestroy) {
      for (int i = 0; i < PlayDataList.Count; i++) {
        // Only the elements are nulled; the list keeps its count.
        PlayDataList[i] = null;
      }
    }
  }
}
