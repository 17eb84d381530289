/*
 * The countdown widget that ApplyRevivalChanges spawns: it shows the remaining time and a radial
 * fill, or hides the countdown when the maximum is negative.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRevivalTimer : MonoBehaviour
{
    public GameObject CountdownObject;
    public Text CountdownText;
    public Image RadialFillImage;

    public float MaxValue;

    public void SetMaxValue(float maxValue) {
        // A negative maximum, such as the -1 used when revival time is off, hides the countdown
        // and empties the fill.
        if (maxValue >= 0) {
            CountdownObject.SetActive(true);
            RadialFillImage.fillAmount = 1f;
        } else {
            CountdownObject.SetActive(false);
            RadialFillImage.fillAmount = 0f;
        }
        MaxValue = maxValue;
    }

    public void UpdateTimer(float timeRemaining) {
        CountdownText.text = timeRemaining.ToString("F1");
        // Fill is the fraction of time left: 2.5 of 10 seconds shows "2.5" and a fill of 0.25.
        RadialFillImage.fillAmount = timeRemaining / MaxValue;
    }
}
