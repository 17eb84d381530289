/*
 * Writes the current and max values into a Slider and, when text is on, shows "current separator
 * max" with both values rounded up. A single StringBuilder and a cached spacing string are reused
 * on every update.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class StringBuilderExtensions
{
    public static void Clear(this StringBuilder value)
    {
        // Setting Length to 0 empties the builder while keeping its buffer.
        value.Length = 0;
    }
}

public class UISliderTextDisplay : MonoBehaviour
{
    public Slider Slider;
    public Text Text;
    public int TextSpacing;

    public bool UseText = true;

    public string Separator = "/";

    private string _stringSpacing = string.Empty;

    private StringBuilder _builder = new StringBuilder();

    public void UpdateValue(float currentValue, float maxValue)
    {
        Slider.maxValue = maxValue;
        Slider.value = currentValue;

        if (UseText && Text != null && Text.enabled)
        {
            // The spacing string is rebuilt only when TextSpacing changes.
            if (_stringSpacing.Length != TextSpacing)
            {
                _stringSpacing = new string(' ', TextSpacing);
            }

            _builder.Clear();
            // Rounded up: 0.3 shows as 1, and 49.2 of 100 with spacing 1 reads "50 / 100".
            _builder.Append(Mathf.CeilToInt(currentValue).ToString());
            _builder.Append(_stringSpacing);
            _builder.Append(Separator);
            _builder.Append(_stringSpacing);
            _builder.Append(Mathf.CeilToInt(maxValue).ToString());

            Text.text = _builder.ToString();
        }
    }
}
