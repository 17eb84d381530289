/*
 * Story dialog asset holding a list of lines. Each line names a speaker, an emotion, a position,
 * facing and visibility flags, and text, and converts to and from one separator-delimited string.
 * The asset's ID is its name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StoryDialogLine
{
    public CharacterID SpeakerID;
    public string EmotionID;
    public int SpeakerPosition;
    public bool IsSpeakerFlipped;
    public bool LeaveSpeakerOnAfterLine = true;
    public bool HideAllOtherSpeakers;

    [TextArea]
    public string Text;

    /// <summary>
    /// Writes seven fields in a fixed order that FromString reads back by index. Example with
    /// separator "|": "hero|happy|1|False|True|False|Hello". Text must not contain the separator,
    /// because FromString keeps only the seventh segment as text.
    /// </summary>
    public static string ToString(StoryDialogLine line, string separator)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(line.SpeakerID.ID);
        sb.Append(separator);
        sb.Append(line.EmotionID);
        sb.Append(separator);
        sb.Append(line.SpeakerPosition.ToString());
        sb.Append(separator);
        sb.Append(line.IsSpeakerFlipped.ToString());
        sb.Append(separator);
        sb.Append(line.LeaveSpeakerOnAfterLine.ToString());
        sb.Append(separator);
        sb.Append(line.HideAllOtherSpeakers);
        sb.Append(separator);
        sb.Append(line.Text);
        return sb.ToString();
    }
    /// <summary>
    /// Fields are read by position, empty segments included. int.Parse and bool.Parse throw
    /// on malformed text.
    /// </summary>
    public static StoryDialogLine FromString(string s, string separator)
    {
        // StringSplitOptions.None keeps empty segments, so an empty EmotionID still occupies its
        // slot.
        string[] split = s.Split(new string[] { separator }, System.StringSplitOptions.None);
        List<string> realSplit = new List<string>();
        for (int i = 0; i < split.Length; i++)
        {
            if (split[i] != null)
            {
                realSplit.Add(split[i]);
            }
        }
        return new StoryDialogLine()
        {
            SpeakerID = new CharacterID() { ID = realSplit[0] },
            EmotionID = realSplit[1],
            SpeakerPosition = int.Parse(realSplit[2]),
            IsSpeakerFlipped = bool.Parse(realSplit[3]),
            LeaveSpeakerOnAfterLine = bool.Parse(realSplit[4]),
            HideAllOtherSpeakers = bool.Parse(realSplit[5]),
            Text = realSplit[6]
        };
    }
}

[CreateAssetMenu(menuName = "Data/Story Dialog/Story Dialog Data", fileName = "StoryDialogData")]
public class StoryDialogData : ScriptableObject
{
    /// <summary>
    /// Tied to the asset's name, so renaming the asset changes the ID.
    /// </summary>
    public string ID
    {
        get
        {
            return name;
        }
    }
    [Header("Lines")]
    public List<StoryDialogLine> DialogLineList = new List<StoryDialogLine>();
}
