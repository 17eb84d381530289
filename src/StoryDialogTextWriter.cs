/*
 * Types a dialog line into a UI Text one character at a time. Each character moves from a
 * hidden-colour rich-text span into the visible prefix, so the line's layout stays fixed as it
 * reveals. DisplayText starts a reveal, and DisplayAllText completes it at once and fires the
 * callback. A DisplayText call made while a line is still showing is refused with a warning. Speed
 * and the punctuation pause come from StoryDialogDataManager.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class StoryDialogTextWriter : MonoBehaviour
{
  [Header("EditTime")]
  public Text DialogText;

  [Header("RunTime")]
  public bool IsDisplayingText;
  public string TextToDisplay;
  public Color DefaultColor = Color.white;
  public Color ErrorColor = Color.red;
  private Action _callback;

  protected string hiddenColorOpen = string.Empty;
  protected string hiddenColorClose = string.Empty;
  protected StringBuilder outputString = new StringBuilder(256);
  protected StringBuilder leftString = new StringBuilder(256);
  protected StringBuilder rightString = new StringBuilder(256);

  protected virtual void CacheHiddenColorStrings()
  {
    Color32 c = (Color32)StoryDialogDataManager.Instance.HiddenTextColor;
    // The colour becomes eight hex digits in RRGGBBAA order, so white at zero alpha gives
    // <color=#FFFFFF00>.
    hiddenColorOpen = $"<color=#{c.r:X2}{c.g:X2}{c.b:X2}{c.a:X2}>";
    hiddenColorClose = "</color>";
  }

  public void ClearInstant()
  {
    DialogText.text = string.Empty;
  }

  public void DisplayText(string text, Action callback = null, bool isInstant = false)
  {
    // The tags are built lazily on the first call, and an empty open tag marks them as not yet
    // built.
    if (string.IsNullOrEmpty(hiddenColorOpen))
    {
      CacheHiddenColorStrings();
    }

    if (IsDisplayingText == false)
    {
      _callback = callback;
      TextToDisplay = text;

      if (TextToDisplay.Length > StoryDialogDataManager.Instance.SuggestedMaximumLineLength)
      {
        DialogText.color = ErrorColor;
        Debug.LogError("Dialog line too long: " + TextToDisplay.Length + " and max is " +
          StoryDialogDataManager.Instance.SuggestedMaximumLineLength + " and the line is\n\"" + TextToDisplay + "\"");
      }
      else if (DialogText.color != DefaultColor)
      {
        DialogText.color = DefaultColor;
      }

      IsDisplayingText = true;
      if (isInstant)
      {
        // IsDisplayingText is set first because DisplayAllText only acts while it is true. That
        // call then shows the full line and runs the callback straight away.
        DisplayAllText();
      }
      else
      {
        StartCoroutine("DisplayTextCRT");
      }
    }
    else
    {
      Debug.LogWarning("Request to display text \"" + text + "\" denied, already displaying text \"" + TextToDisplay + "\"", gameObject);
    }
  }

  protected virtual bool IsPunctuation(char character)
  {
    return (character == '.' ||
      character == '?' ||
      character == '!' ||
      character == ',' ||
      character == ':' ||
      character == ';' ||
      character == ')');
  }

  private IEnumerator DisplayTextCRT()
  {
    leftString.Length = 0;
    rightString.Length = 0;
    rightString.Append(TextToDisplay);

    float textSpeed = StoryDialogDataManager.Instance.TextSpeed;
    float textTime = 0.0f;
    // A TextSpeed of 10 gives 0.1 s per character.
    float timePerChar = 1.0f / textSpeed;
    float punctuationPause = StoryDialogDataManager.Instance.PunctuationPause;
    var punctuationWait = new WaitForSecondsRealtime(punctuationPause);
    bool usePunctuationWait = false;

    int textLength = TextToDisplay.Length;
    int currentIndex = 0;
    while (true)
    {
      outputString.Length = 0;
      outputString.Append(leftString);
      outputString.Append(hiddenColorOpen);
      outputString.Append(rightString);
      outputString.Append(hiddenColorClose);

      DialogText.text = outputString.ToString();

      if (usePunctuationWait == true)
      {
        yield return punctuationWait;

        usePunctuationWait = false;
        punctuationWait.CustomReset();
      }

      // Adds up real frame time until more than one character's worth has passed, and always waits
      // at least one frame.
      do
      {
        textTime += Time.unscaledDeltaTime;

        yield return null;
      } while (textTime <= timePerChar);

      // Reveals as many characters as the banked time pays for and keeps the remainder. With 0.25
      // s banked at 0.1 s per character, it reveals two and keeps 0.05 s.
      while (textTime > timePerChar && currentIndex < textLength)
      {
        char c = TextToDisplay[currentIndex];
        leftString.Append(c);
        rightString.Remove(0, 1);
        textTime -= timePerChar;
        if (usePunctuationWait == false && IsPunctuation(c))
        {
          // only break for punctuation if this isn't a puncutation mark, or puncutation mark followed by puncutation mark
          if (currentIndex >= (textLength - 1) ||
            !IsPunctuation(TextToDisplay[currentIndex + 1]))
          {
            // A run of marks such as "?!" pauses only once, after its last mark. A mark on the
            // final character never pauses, because the loop ends first.
            usePunctuationWait = true;
          }
        }

        ++currentIndex;
        if (currentIndex >= textLength)
        {
          break;
        }
      }

      if (currentIndex >= textLength)
      {
        break;
      }
    }

    // Replaces the markup with the plain line, dropping the now-empty hidden span.
    DialogText.text = TextToDisplay;
    IsDisplayingText = false;
    if (_callback != null)
    {
      _callback();
    }
  }

  public void DisplayAllText()
  {
    if (IsDisplayingText)
    {
      // Stopping the coroutine keeps it from firing the callback a second time.
      StopCoroutine("DisplayTextCRT");
      DialogText.text = TextToDisplay;
      IsDisplayingText = false;
      if (_callback != null)
      {
        _callback();
      }
    }
  }
}
