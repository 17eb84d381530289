/*
 * Shows the FPSCounter reading as text coloured by thresholds and lets a key toggle both the
 * counter and its canvas. The text is rewritten only when the reading changes, which happens once
 * per counter interval.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(FPSCounter))]
public class FPSDisplay : MonoBehaviour
{
    public Canvas Canvas;
    public Text Text;
    public KeyCode ToggleKey = KeyCode.F12;
    public string FPSFormat = "0.00";
    public float GreenThreshold = 59f;
    public float YellowThreshold = 30f;

    private FPSCounter _counter;
    /// <summary>
    /// Looks up the counter on first use and caches it.
    /// </summary>
    public FPSCounter Counter
    {
        get
        {
            if (_counter == null)
            {
                _counter = GetComponent<FPSCounter>();
            }

            return _counter;
        }
    }

    private float _oldFPS;

    void LateUpdate()
    {
        if (Canvas.enabled && _oldFPS != Counter.FPS)
        {
            _oldFPS = Counter.FPS;

            Text.text = _oldFPS.ToString(FPSFormat);

            // The comparisons are strict: 60 shows green, 45 yellow, and exactly 30 red.
            if (_oldFPS > GreenThreshold)
            {
                Text.color = Color.green;
            }
            else if (_oldFPS > YellowThreshold)
            {
                Text.color = Color.yellow;
            }
            else
            {
                Text.color = Color.red;
            }
        }

        if (Input.GetKeyDown(ToggleKey))
        {
            // The toggle only works when DeveloperOptions.RawInstance exists. Disabling the
            // counter stops its coroutine and freezes FPS, and the canvas is shown or hidden along
            // with it.
            if (DeveloperOptions.RawInstance != null)
            {
                Counter.enabled = !Counter.enabled;
                Canvas.enabled = Counter.enabled;
            }
        }
    }
}
