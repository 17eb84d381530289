/*
 * Extension that wraps text in a TextMeshPro color tag. The colour is given as an eight-digit RGBA
 * hex value, so red wraps "hi" as <color=#FF0000FF>hi</color>.
 */
using System.Text;
using UnityEngine;

public static class TMProBelvarenUtilities
{
    #region tmp

    public const string ColorTagHexPrefix = "<color=#";
    public const string TagEnd = ">";
    public const string ColorTagEnd = "</color>";

    public static string WrapInColorTagsHex(this string text, Color color)
    {
        var builder = new StringBuilder();
        builder.Append(ColorTagHexPrefix);
        builder.Append(ColorUtility.ToHtmlStringRGBA(color));
        builder.Append(TagEnd);
        builder.Append(text);
        builder.Append(ColorTagEnd);
        var result = builder.ToString();
        builder.Clear();
        return result;
    }

    #endregion
}
