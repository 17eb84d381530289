using System.Collections;
using UnityEngine;

public class StoryDialogRuntimeManager : MonoBehaviour
{
  [Header("Edit-Time UI")]
  public StoryDialogTextWriter Writer;
  public StoryDialogSpeakerManager SpeakerManager;

  [Header("Runtime")]
  public StoryDialogData CurrentData;
  [SerializeField]
  private StoryDialogState _currentState;
  public StoryDialogState CurrentState
  {
    get
    {
      return _currentState;
    }
    set
    {
      StoryDialogState oldState = _currentState;
      if (oldState != value)
      {
        _currentState = value;
      }
    }
  }
  public int CurrentIndex; // in the list, of DialogLine
  public StoryDialogLine CurrentLine
  {
    get
    {
      return CurrentData.DialogLineList[CurrentIndex];
    }
  }

  public void Cleanup()
  {
    Writer.ClearInstant();
    SpeakerManager.ClearInstant();
    if (CurrentState != StoryDialogState.Inactive)
    {
      CurrentState = StoryDialogState.Inactive;
    }
  }

  public void SkipAllAndFinishInstant()
  {
    if (CurrentState != StoryDialogState.Inactive)
    {
      // state was transitioning
      if (CurrentState == StoryDialogState.HidingAll)
      {
        StopCoroutine("DialogDoneCRT");
      }

      CurrentState = StoryDialogState.Inactive;

      GameLogic.Instance.GetState<GameStateStoryDialog>().DialogDone();
    }
    else
    {
      Debug.LogError("Error: Already inactive");
    }
  }

  public void ShowDialog(StoryDialogData data, bool showFirstAvatarAndWait)
  {
    if (CurrentState == StoryDialogState.Inactive)
    {
      Cleanup();
      CurrentData = data;
      CurrentIndex = 0;

      if (showFirstAvatarAndWait)
      {
        SpeakerManager.ExplicitSetLine(CurrentLine);
      }
      else
      {
        ShowStep();
      }
    }
    else
    {
      Debug.LogError("Error: Already displaying dialog data, cannot display data \"" + data.ID + "\"", data);
    }
  }

  public void ShowStep()
  {
    CurrentState = StoryDialogState.ShowSpeakers;
    SpeakerManager.SetSpeaker(CurrentLine, ShowSpeakersDone);
  }

  private void ShowSpeakersDone()
  {
    CurrentState = StoryDialogState.ShowText;
    Writer.DisplayText(CurrentLine.Text, ShowTextDone);
  }

  private void ShowTextDone()
  {
    CurrentState = StoryDialogState.WaitForNext;
  }

  public void NextStep()
  {
    if (CurrentState == StoryDialogState.WaitForNext)
    {
      if (CurrentIndex < (CurrentData.DialogLineList.Count - 1))
      {
        // next
        CurrentIndex++;
        Writer.ClearInstant();
        ShowStep();
      }
      else
      {
        // done
        CurrentData = null;
        CurrentState = StoryDialogState.HidingAll;
        StartCoroutine("DialogDoneCRT");
      }
    }
    else if (CurrentState == StoryDialogState.ShowSpeakers)
    {
      // finish all, go down state tree
      SpeakerManager.FinishShowingSpeakers(false);
      CurrentState = StoryDialogState.ShowText;
      Writer.DisplayText(CurrentLine.Text, ShowTextDone, true);
    }
    else if (CurrentState == StoryDialogState.ShowText)
    {
      // finish all, go down state tree
      Writer.DisplayAllText();
    }
    else
    {
      Debug.LogWarning("Next ignored, in state " + CurrentState.ToString(), gameObject);
    }
  }

  private IEnumerator DialogDoneCRT()
  {
    CurrentState = StoryDialogState.Inactive;
    GameLogic.Instance.GetState<GameStateStoryDialog>().DialogDone();
    yield break;
  }
}
