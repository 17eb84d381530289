/*
 * Plays songs from PlayDataMusic by index. One key cross-fades to the next song, another to the
 * previous one, and a third plays the current song again without a crossfade. Index 0 starts on
 * enable when ShouldStartPlayingOnEnable is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class Test_MusicPlayCrossfade : MonoBehaviour {
  public bool ShouldStartPlayingOnEnable = true;

  [Header("Song Data")]
  public List<AudioClipPlayData> PlayDataMusic = new List<AudioClipPlayData>();

  [Header("Debug Only")]
  public int CurrentIndex;
  public float CrossfadeTime = 0.5f;
  public KeyCode KeyCodePlayCurrentMusic = KeyCode.F8;
  public KeyCode CycleKeyCodePrevious = KeyCode.F7;
  public KeyCode CycleKeyCodeNext = KeyCode.F9;

  public void PlayMusic(int i) {
    CurrentIndex = i;
    PlayDataMusic[i].PlayMusic();
    Debug.Log("Playing music [" + CurrentIndex + "] - " + PlayDataMusic[i].ClipID);
  }

  public void CrossfadeMusic(int i) {
    CurrentIndex = i;
    PlayDataMusic[i].CrossFadeMusic(CrossfadeTime);
    Debug.Log("Crossfading to music [" + CurrentIndex + "] - " + PlayDataMusic[i].ClipID);
  }

  private void OnEnable() {
    if (ShouldStartPlayingOnEnable) {
      // PlayDataMusic must have at least one entry here.
      PlayMusic(0);
    }
  }

  private void Update() {
    if (Input.GetKeyDown(CycleKeyCodeNext)) {
      // Wraps around; with 3 songs, next after index 2 is 0.
      CrossfadeMusic((CurrentIndex + 1) % PlayDataMusic.Count);
    }
    if (Input.GetKeyDown(CycleKeyCodePrevious)) {
      // Adding Count keeps the value non-negative; from 0 with 3 songs, (0 - 1 + 3) % 3 gives 2.
      CrossfadeMusic((CurrentIndex - 1 + PlayDataMusic.Count) % PlayDataMusic.Count);
    }
    if (Input.GetKeyDown(KeyCodePlayCurrentMusic)) {
      PlayMusic(CurrentIndex);
    }
  }
}
