/*
 * Implements hold-to-skip for cinematics. While tracking is on, CustomUpdate fills a radial image
 * as the accept button or left mouse button is held, drains it when released, and invokes the
 * stored callback once the fill reaches full. StartTracking resets the progress and must come
 * first, because it supplies the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class CinematicSkipManager : MonoBehaviour
{
    public bool IsTracking;

    public Canvas RootCanvas;
    public Image RadialFillImage;

    System.Action _callback;
    

    public float CurrentTime;
    public float TimeToWait = 3.0f;
    public float DecaySpeed = 1.0f;

    private void UpdateDisplay()
    {
        RadialFillImage.fillAmount = CurrentTime / TimeToWait;
    }
    

    public void StartTracking(System.Action callback)
    {
        IsTracking = true;
        _callback = callback;

        // The canvas stays hidden until the player first holds the input.
        RootCanvas.enabled = false;

        CurrentTime = 0.0f;

        UpdateDisplay();
    }
    public void StopTracking()
    {
        IsTracking = false;

        RootCanvas.enabled = false;
    }
 
    public void CustomUpdate()
    {
        if (IsTracking)
        {
            if (InputManager.GetButton(ContextAction.Accept) || Input.GetMouseButton(0))
            {
                if (RootCanvas.enabled == false)
                {
                    RootCanvas.enabled = true;
                }

                // Unscaled time keeps the timer running while the game is paused. For example,
                // with TimeToWait 3, holding for 1.5 s gives a fill of 0.5.
                CurrentTime = Mathf.Min( CurrentTime + Time.unscaledDeltaTime, TimeToWait);

                UpdateDisplay();

                if (CurrentTime >= TimeToWait)
                {
                    // CurrentTime is clamped at TimeToWait, so this call repeats on each frame the
                    // input stays held while tracking is still on.
                    _callback();
                }
            }
            else
            {
                // Draining only happens for partial progress. For example, with DecaySpeed 1,
                // releasing at 2 s for one second leaves 1 s, and the value never drops below
                // zero.
                if (CurrentTime < TimeToWait && CurrentTime > 0.0f)
                {
                    CurrentTime = Mathf.Max(CurrentTime - Time.unscaledDeltaTime * DecaySpeed, 0.0f);

                    UpdateDisplay();
                }   
            }
        }
    }
}
