/*
 * Pulses a CanvasGroup's alpha between MinMaxAlpha.x and MinMaxAlpha.y along a sine wave of
 * SinePeriod seconds while IsFading is set, using real time so the time scale does not affect it.
 */
using UnityEngine;

public class CanvasGroupFadeTween : MonoBehaviour {
    public bool IsFading;
    public CanvasGroup Group;

    public bool FromStart = true;

    public Vector2 MinMaxAlpha = new Vector2(0.2f, 1f);
    public float SinePeriod = 1f;

    // Use this for initialization
    void Start () {
        if (FromStart)
        {
            IsFading = true;
        }

    }

    // Update is called once per frame
    void Update () {
        if (IsFading)
        {
            // Guards the division below against zero.
            if (SinePeriod <= 0)
                SinePeriod = 0.0001f;

            Group.alpha = Mathf.Lerp(MinMaxAlpha.x, MinMaxAlpha.y, (0.5f)+ 0.5f * Mathf.Sin(Time.realtimeSinceStartup * Mathf.PI * 2f / SinePeriod));
        }
	}
}
