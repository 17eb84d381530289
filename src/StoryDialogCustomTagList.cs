/*
 * Serializable list of dialog triggers keyed by a custom tag string.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class StoryDialogCustomTagList
{
    [Serializable]
    public struct StoryDialogCustomTagTrigger
    {
        public string Tag;
        public List<StoryDialogTriggerData> DialogList;
    }

    public List<StoryDialogCustomTagTrigger> CustomTagTriggerList = new List<StoryDialogCustomTagTrigger>();

    /// <summary>
    /// Returns the index of the first trigger whose Tag equals tag by ordinal comparison, or -1
    /// when none does.
    /// </summary>
    public int CheckTag(string tag)
    {
        for (int i = 0; i < CustomTagTriggerList.Count; i++)
        {
            if (CustomTagTriggerList[i].Tag == tag)
            {
                return i;
            }
        }
        return -1;
    }
}
