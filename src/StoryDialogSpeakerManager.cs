/*
 * Coordinates the row of portrait slots and the name label for each dialog line. SetSpeaker
 * compares the line with what each slot currently shows and fills three to-do lists: hide, show
 * and emotion swap. WaitForShowCRT then carries them out. It hides first and waits, then sets the
 * name, shows and swaps, and finally waits for the longest of those before calling the stored
 * callback. FinishShowingSpeakers applies the same lists instantly. The lists, LastLine and
 * _callback are shared state, so a new SetSpeaker replaces any plan that is still pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryDialogSpeakerManager : MonoBehaviour
{
  public List<SpeakerPortraitUI> SpeakerPortraitUIList = new List<SpeakerPortraitUI>();
  [Header("Edit-Time UI")]
  public Text SpeakerNameText;

  [Header("Runtime")]
  public StoryDialogLine LastLine;

  [Serializable]
  public class SpeakerUIData
  {
    public int Index;
    public bool Show;
    public CharacterData Char;
    public string EmotionID;
    public bool IsSpeakerFlipped;

    public SpeakerUIData(int index, bool show, CharacterData character = null, string emotionID = "", bool isSpeakerFlipped = false)
    {
      this.Index = index;
      this.Show = show;
      this.Char = character;
      this.EmotionID = emotionID;
      this.IsSpeakerFlipped = isSpeakerFlipped;
    }
  }

  /// <summary>
  /// Holds slot indexes to hide. The two lists below carry everything a slot needs in order to be
  /// shown or swapped.
  /// </summary>
  public List<int> SUITodoHide = new List<int>();
  public List<SpeakerUIData> SUITodoShow = new List<SpeakerUIData>();
  public List<SpeakerUIData> SUITodoSwap = new List<SpeakerUIData>();

  /// <summary>
  /// Set by SetSpeaker, or by ClearSpeakersTimed when it is given a callback. It is invoked by
  /// WaitForShowCRT or by FinishShowingSpeakers.
  /// </summary>
  private Action _callback;

  public string GetFinalSpeakerID(string speakerID)
  {
    return StoryDialogDataManager.Instance.GetFinalSpeakerID(speakerID);
  }

  public void ExplicitSetLine(StoryDialogLine line)
  {
    CharacterData charData = CharacterDataManager.Instance.GetByID(GetFinalSpeakerID(line.SpeakerID));
    SpeakerNameText.text = charData.DisplayName;
    // SpeakerPosition indexes SpeakerPortraitUIList directly, so it must be within the list's
    // range.
    SpeakerPortraitUIList[line.SpeakerPosition].Setup(charData, line.EmotionID, line.IsSpeakerFlipped);
    SpeakerPortraitUIList[line.SpeakerPosition].Show(0.0f);
  }

  public void FinishShowingSpeakers(bool useCallback)
  {
    // Stops the timed plan and replays the same to-do lists with zero durations. The portraits'
    // own instant Show and Hide cut short any fades still running.
    StopCoroutine("WaitForShowCRT");
    // finish instant
    for (int i = 0; i < SUITodoHide.Count; i++)
    {
      SpeakerPortraitUIList[SUITodoHide[i]].Hide(0.0f);
    }
    SpeakerNameText.text = CharacterDataManager.Instance.GetByID(GetFinalSpeakerID(LastLine.SpeakerID)).DisplayName;
    for (int i = 0; i < SUITodoShow.Count; i++)
    {
      SpeakerUIData ui = SUITodoShow[i];
      SpeakerPortraitUIList[SUITodoShow[i].Index].Setup(ui.Char, ui.EmotionID, ui.IsSpeakerFlipped);
      SpeakerPortraitUIList[SUITodoShow[i].Index].Show(0.0f);
    }
    for (int i = 0; i < SUITodoSwap.Count; i++)
    {
      SpeakerUIData ui = SUITodoSwap[i];
      SpeakerPortraitUIList[ui.Index].SwapEmotion(ui.EmotionID, 0.0f, ui.IsSpeakerFlipped);
      SpeakerPortraitUIList[SUITodoSwap[i].Index].Show(0.0f);
    }

    if (useCallback)
    {
      if (_callback != null)
      {
        _callback();
      }
    }
  }

  public void ClearInstant()
  {
    SpeakerNameText.text = string.Empty;
    for (int i = 0; i < SpeakerPortraitUIList.Count; i++)
    {
      SpeakerPortraitUIList[i].Hide(0.0f);
    }
    // With LastLine null, the next SetSpeaker skips the rule that hides the previous line's
    // speaker.
    LastLine = null;
  }

  public void ClearSpeakersTimed(Action callback = null)
  {
    // The lists are emptied, so the WaitForShowCRT started below has nothing of its own to hide,
    // show or swap. The fading comes from the Hide calls in this method.
    SUITodoHide.Clear();
    SUITodoShow.Clear();
    SUITodoSwap.Clear();
    for (int i = 0; i < SpeakerPortraitUIList.Count; i++)
    {
      SpeakerPortraitUIList[i].Hide(StoryDialogDataManager.Instance.SpeakerImageAppearTime);
    }

    if (callback != null)
    {
      _callback = callback;
      StopCoroutine("WaitForShowCRT");
      StartCoroutine("WaitForShowCRT");
    }
  }

  public void SetSpeaker(StoryDialogLine line, Action callback = null)
  {
    SUITodoHide.Clear();
    SUITodoShow.Clear();
    SUITodoSwap.Clear();
    _callback = callback;

    CharacterData charData = CharacterDataManager.Instance.GetByID(GetFinalSpeakerID(line.SpeakerID));
    for (int i = 0; i < SpeakerPortraitUIList.Count; i++)
    {
      SpeakerPortraitUI speakerPortraitUI = SpeakerPortraitUIList[i];
      // index match -- wanting to be shown -- or hidden? -- hiding if already showing someone else in the right position...
      if (i == line.SpeakerPosition)
      {
        // only does anything if the character,emotion changed
        if (string.IsNullOrEmpty(speakerPortraitUI.LastID))
        {
          // nothing there
          SUITodoShow.Add(new SpeakerUIData(i, true, charData, line.EmotionID, line.IsSpeakerFlipped));
        }
        else if (speakerPortraitUI.LastID != charData.ID)
        {
          // already showing
          SUITodoHide.Add(i);
          // The slot goes on both lists, so it fades out completely before the new character fades
          // in at the same position.
          SUITodoShow.Add(new SpeakerUIData(i, true, charData, line.EmotionID, line.IsSpeakerFlipped));
        }
        else if (line.EmotionID != speakerPortraitUI.LastEmotionID)
        {
          // already showing, swap emotion
          SUITodoSwap.Add(new SpeakerUIData(i, true, charData, line.EmotionID, line.IsSpeakerFlipped));
        }
      }
      // index doesn't match -- wanting to be hidden -- and IS showing
      // a character that is showing
      else if (line != null && line.HideAllOtherSpeakers)
      {
        // Every other slot is listed, even empty ones, so the plan still waits out the hide time
        // before showing anyone.
        SUITodoHide.Add(i);
      }
      else if (string.IsNullOrEmpty(speakerPortraitUI.LastID) == false)
      {
        // A character never appears in two slots at once: a copy elsewhere is hidden before it
        // appears at the new position.
        if (speakerPortraitUI.LastID.Equals(charData.ID))
        {
          // never show a duplicate character - hide the other instance...
          SUITodoHide.Add(i);
        }
        else if (LastLine != null)
        {
          // not the one we want and the last line didn't say to keep around
          if (speakerPortraitUI.LastID.Equals(GetFinalSpeakerID(LastLine.SpeakerID)) == true && LastLine.LeaveSpeakerOnAfterLine == false)
          {
            // The previous line's speaker is removed from other slots unless that line set
            // LeaveSpeakerOnAfterLine.
            SUITodoHide.Add(i);
          }
        }
        else if (string.IsNullOrEmpty(speakerPortraitUI.LastID) == false)
        {
          SUITodoHide.Add(i);
        }
      }
    }
    // LastLine is stored before the coroutine starts, because WaitForShowCRT and
    // FinishShowingSpeakers read the speaker's name from it.
    LastLine = line;
    StartCoroutine("WaitForShowCRT");
  }

  private IEnumerator WaitForShowCRT()
  {
    float speakerAppearTime = StoryDialogDataManager.Instance.SpeakerImageAppearTime;
    float speakerEmotionChangeTime = StoryDialogDataManager.Instance.SpeakerEmotionChangeTime;

    if (SUITodoHide.Count > 0)
    {
      for (int i = 0; i < SUITodoHide.Count; i++)
      {
        SpeakerPortraitUIList[SUITodoHide[i]].Hide(speakerAppearTime);
      }
      // Hides finish before any show begins, so a slot that is on both lists fades out first and
      // then fades in.
      yield return new WaitForSecondsRealtime(speakerAppearTime);
    }

    if (LastLine != null)
    {
      SpeakerNameText.text = CharacterDataManager.Instance.GetByID(GetFinalSpeakerID(LastLine.SpeakerID)).DisplayName;
    }

    float waitTime = 0.0f;

    if (SUITodoShow.Count > 0)
    {
      // The final wait covers the longer of showing and swapping. With an appear time of 0.5 and
      // an emotion time of 0.25, having both waits 0.5 s, swaps alone wait 0.25 s, and having
      // neither waits 0 s.
      waitTime = Mathf.Max(waitTime, speakerAppearTime);
      for (int i = 0; i < SUITodoShow.Count; i++)
      {
        SpeakerUIData ui = SUITodoShow[i];
        SpeakerPortraitUIList[ui.Index].Setup(ui.Char, ui.EmotionID, ui.IsSpeakerFlipped);
        SpeakerPortraitUIList[ui.Index].Show(speakerAppearTime);
      }
    }

    if (SUITodoSwap.Count > 0)
    {
      waitTime = Mathf.Max(waitTime, speakerEmotionChangeTime);
      for (int i = 0; i < SUITodoSwap.Count; i++)
      {
        SpeakerUIData ui = SUITodoSwap[i];
        SpeakerPortraitUIList[ui.Index].SwapEmotion(ui.EmotionID, speakerEmotionChangeTime, ui.IsSpeakerFlipped);
      }
    }

    yield return new WaitForSecondsRealtime(waitTime);

    if (_callback != null)
    {
      _callback();
    }
  }
}
