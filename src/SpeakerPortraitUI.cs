/*
 * Fades one speaker portrait in and out through a CanvasGroup's alpha, and shows a character's
 * sprite for an emotion, mirrored or not. Show and Hide either set alpha at once or start
 * TweenCoroutine, and IsCRT marks a running fade so that a second timed call is ignored.
 * SwapEmotion fades out, changes the sprite and mirroring, then fades back in. An empty LastID
 * means the slot shows no one, and it is cleared whenever alpha ends at zero. Setup must run
 * before SwapEmotion, which reads the CharacterData that Setup caches.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SpeakerPortraitUI : MonoBehaviour
{
  [Header("Edit-Time")]
  public Image SpeakerPortraitImage;
  public RectTransform SpeakerImageRectTransform;
  public CanvasGroup CG;

  [Header("Animation")]
  public bool UseCurve;
  public AnimationCurve Curve;
  public bool LastFlipped;
  public float Duration;
  public bool IsCRT;
  /// <summary>
  /// These are the alpha endpoints that TweenCoroutine interpolates between, and Finish jumps
  /// straight to _end.
  /// </summary>
  private float _start;
  private float _end;

  private CharacterData _characterData;

  [Header("Runtime")]
  public string LastID = string.Empty;
  public string LastEmotionID = string.Empty;

  private void SetFlipped(bool flipped)
  {
    Vector3 scale = SpeakerImageRectTransform.localScale;
    // Mirroring uses the sign of the x scale, so any other x scale on this transform is replaced
    // by exactly 1 or -1.
    scale.x = (flipped == true) ? -1 : 1;
    SpeakerImageRectTransform.localScale = scale;
  }

  public void Setup(CharacterData data, string emotionID, bool isSpeakerFlipped)
  {
    LastID = data.ID;
    LastEmotionID = emotionID;
    LastFlipped = isSpeakerFlipped;
    _characterData = data;
    SpeakerPortraitImage.sprite = data.GetSpriteForEmotion(emotionID);

    SetFlipped(LastFlipped);
  }

  [ContextMenu("Show")]
  public void Show(float time)
  {
    if (time <= 0.0f)
    {
      if (CG.alpha < 1.0f)
      {
        if (IsCRT)
        {
          StopCoroutine("TweenCoroutine");
          IsCRT = false;
        }
        CG.alpha = 1.0f;
      }
    }
    else if (IsCRT == false)
    {
      // A timed Show while a fade is running is dropped, not queued. A new fade starts from
      // whatever alpha is current.
      IsCRT = true;
      _start = CG.alpha;
      _end = 1.0f;
      Duration = time;
      StartCoroutine("TweenCoroutine");
    }
  }

  public void SwapEmotion(string emotionID, float time, bool isSpeakerFlipped)
  {
    LastEmotionID = emotionID;
    LastFlipped = isSpeakerFlipped;
    // SwapTweenRoutine spends half of Duration fading out and half fading in, so a time of 0.25
    // gives 0.125 s for each.
    _start = 1.0f;
    _end = 1.0f;
    Duration = time;
    if (time > 0.0f)
    {
      StartCoroutine("SwapTweenRoutine");
    }
    else
    {
      SpeakerPortraitImage.sprite = _characterData.GetSpriteForEmotion(LastEmotionID);

      SetFlipped(isSpeakerFlipped);
    }
  }

  [ContextMenu("Hide")]
  public void Hide(float time)
  {
    if (time <= 0.0f)
    {
      if (CG.alpha > 0.0f)
      {
        if (IsCRT)
        {
          StopCoroutine("TweenCoroutine");
          IsCRT = false;
        }

        CG.alpha = 0.0f;
        // Clearing LastID marks the slot as free, and the speaker manager reads that when it
        // decides what to show or hide here.
        LastID = string.Empty;
      }
    }
    else if (IsCRT == false)
    {
      IsCRT = true;
      _start = CG.alpha;
      _end = 0.0f;
      Duration = time;
      StartCoroutine("TweenCoroutine");
    }
  }

  public void Finish()
  {
    if (IsCRT)
    {
      StopCoroutine("TweenCoroutine");
      StopCoroutine("SwapTweenRoutine");
      IsCRT = false;
      CG.alpha = _end;
      if (_end <= 0.0f)
      {
        LastID = string.Empty;
      }
    }
  }

  private IEnumerator SwapTweenRoutine()
  {
    float t = 0.0f;
    float halfTime = Duration * 0.5f;

    while (t < halfTime)
    {
      // Unscaled time keeps the fades running while the game's time scale is slowed or zero.
      t += Time.unscaledDeltaTime;
      float f = t / halfTime;

      CG.alpha = Mathf.Lerp(1.0f, 0.0f, f);
      yield return null;
    }

    SpeakerPortraitImage.sprite = _characterData.GetSpriteForEmotion(LastEmotionID);
    SetFlipped(LastFlipped);

    t = 0.0f;
    while (t < halfTime)
    {
      t += Time.unscaledDeltaTime;
      float f = t / halfTime;

      CG.alpha = Mathf.Lerp(0.0f, 1.0f, f);
      yield return null;
    }

    CG.alpha = 1.0f;
  }

  private IEnumerator TweenCoroutine()
  {
    float t = 0.0f;
    while (t < Duration)
    {
      t += Time.unscaledDeltaTime;
      float f = t / Duration;
      // On the last frame f can go past 1, so the assignment after the loop settles alpha exactly
      // on _end.
      CG.alpha = Mathf.Lerp(_start, _end, (UseCurve) ? Curve.Evaluate(f) : f);
      yield return null;
    }
    CG.alpha = _end;

    if (_end <= 0.0f)
    {
      LastID = string.Empty;
    }

    IsCRT = false;
  }
}
