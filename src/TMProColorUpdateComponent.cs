using UnityEngine;

/// <summary>
/// This class supports updating a color property for textmeshpro objects to be manipulated via the customizable automated tween system.
/// This is where the magic happens in terms of changing color in tweens but there is still data specific to the tween on the tween side.
/// This is a "rich text" component for updating rich text color.
/// </summary>
public class TMProColorUpdateComponent : AbstractColorUpdateComponent
{
    public TMPro.TextMeshProUGUI Text;
    /// <summary>
    /// The colour hex must directly follow this string in the text.
    /// </summary>
    public string SearchedString = "color=#";

    public override void SetColor(Color color)
    {
        string g = Text.text;
        // If the string is absent, IndexOf returns -1 and the index lands at SearchedString.Length
        // - 1.
        int index = g.IndexOf(SearchedString) + SearchedString.Length;
        // Assumes exactly eight hex digits, RRGGBBAA, are already present; Remove throws if fewer
        // characters remain.
        g = g.Remove(index, 8);
        // Writes eight characters back, so the tag length stays constant between calls.
        g = g.Insert(index, ColorUtility.ToHtmlStringRGBA(color));
        Text.text = g;
    }
}
