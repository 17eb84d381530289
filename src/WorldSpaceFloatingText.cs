/*
 * Runs one pooled piece of floating UI text. Setup writes the text into either a uGUI Text or a
 * TextMeshPro element and sets a color that fades to transparent. It copies the duration onto each
 * tween, optionally randomizes the move direction, and sets the follow anchor. Setup then
 * schedules StartTweens and FloatingTextDone with Invoke by method name. The canvas stays hidden
 * until the tweens start. FloatingTextDone returns the object to the pool, and disabling cancels
 * any pending invokes so a recycled instance does not run stale ones.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Advance.Unity.GoTweenExtension;
using Utilities;

public class WorldSpaceFloatingText : PoolSpawnedMonoBehaviour
{
    public Vector2 RandomPositionMagnitudeRange = new Vector2(1f,1f);
    [Header("Tweens - optional if !null")]
    public GoTweenSimpleColorGraphic ColorTween;
    public bool UseRandomPositionDirection;
    public GoTweenSimplePositionUI PositionTween;
    public GoTweenSimpleScale ScaleTween;

    [Header("UI")]
    public Text Text;
    public Canvas Canvas;

    [Header("TMPRO Override")]
    public bool UseTMPro;
    public TMPro.TextMeshProUGUI TMProText;
    public TMProColorUpdateComponent ColorUpdateComponent;

    /// <summary>
    /// Sets up the starter and ending colors with the starter being the given color and the end
    /// being invisible
    /// </summary>
    /// <param name="color"></param>
    public void SetupColor(Color color)
    {
        // The fade keeps the given RGB and only drops alpha to 0, so the text ends fully
        // transparent in its own color.
        if (ColorTween != null)
        {
            ColorTween.ColorData.From = color;
            Color to = color;
            to.a = 0f;
            ColorTween.ColorData.To = to;
        }
    }

    private void SetupPositionEndOffset(Vector3 endOffset)
    {
        if (PositionTween != null)
        {
            PositionTween.PositionData.To = endOffset;
        }
    }

    public void Setup(Transform anchor, bool useAnchor, string text, Color color, bool useRichText = false, bool useRandomPositioning = false, float duration = 1f, int fontSize = 20, float delayBeforeTween = -1f)
    {
        // Hidden until StartTweens runs, so a delayed text is not shown frozen at its setup state.
        Canvas.enabled = false; //don't want to show just yet--might be a delayed tween!

        if(UseTMPro)
        {
            // Points the color tween at whichever text element is active so its fade drives that
            // element.
            ColorTween.MyGraphic = TMProText;
            TMProText.fontSize = fontSize;
            TMProText.text = text;

            // Cleared on every Setup because pooled instances keep their list; the rich-text color
            // component is added only when rich text is requested.
            ColorTween.ColorComponents.Clear();
            if (useRichText)
            {
                ColorTween.ColorComponents.Add(ColorUpdateComponent);
            }
        }
        else
        {
            ColorTween.MyGraphic = Text;
            Text.fontSize = fontSize;
            Text.text = text;
        }

        SetupColor(color);

        if (ScaleTween != null)
        {
            ScaleTween.ScaleData.Duration = duration;
        }

        if (ColorTween != null)
        {
            ColorTween.ColorData.Duration = duration;
        }

        if (PositionTween != null)
        {
            // Replaces the move target with one at a random angle whose length is the current To's
            // length scaled by a value computed from RandomPositionMagnitudeRange.
            if (useRandomPositioning && UseRandomPositionDirection)
            {
                Vector3 target = PositionTween.PositionData.To;
                target = Vector2Extension.AngleDegreesToNormalizedVector2(UnityEngine.Random.Range(0f,360f))*
                         Vector2Extension.Random(RandomPositionMagnitudeRange)*
                         target.magnitude;
                PositionTween.PositionData.To = target;
            }
            // With an anchor, the position tween follows that transform; without one, it uses
            // plain anchored positions.
            if (useAnchor)
            {
                PositionTween.RootTransform = anchor;
            }
            else
            {
                PositionTween.RootTransform = null;
            }
            PositionTween.PositionData.Duration = duration;
        }

        // Without a delay the tweens start now and the text despawns after duration; otherwise
        // both are shifted, e.g. delay 0.5 and duration 1 start at 0.5 and despawn at 1.5.
        if (delayBeforeTween <= 0f)
        {
            StartTweens();
            Invoke("FloatingTextDone", duration);
        }
        else
        {
            Invoke("StartTweens", delayBeforeTween);
            Invoke("FloatingTextDone", delayBeforeTween + duration);
        }
    }

    protected override void OnEachDisable()
    {
        base.OnEachDisable();

        // Cancels the scheduled calls so an instance returned to the pool and reused is not
        // started or despawned by an earlier Setup.
        CancelInvoke("StartTweens");
        CancelInvoke("FloatingTextDone");
    }

    private void StartTweens()
    {
        if (ScaleTween != null)
        {
            ScaleTween.StartTween();
        }

        if (ColorTween != null)
        {
            ColorTween.StartTween();
        }

        if (PositionTween != null)
        {
            PositionTween.StartTween();
        }

        Canvas.enabled = true; //now it starts showing because it is set up, starting tweens, etc.
    }

    /// <summary>
    /// Cached on first enable so FloatingTextDone can hand this object back to the pool.
    /// </summary>
    private Transform _transform;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        _transform = transform;
    }

    private void FloatingTextDone()
    {
        Pool.Instance.Despawn(_transform, true);
    }
}
