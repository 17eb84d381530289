/*
 * Declares serializable dialog data: unlock entries keyed by dialog ID, and a runtime dialog made
 * of an ID plus its lines. ToString and FromString convert a runtime dialog to and from one
 * delimited string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[Serializable]
public class DialogIDUnlockData
{
  public string DialogID;
  public List<UnlockData> UnlockDataList = new List<UnlockData>();
}

[Serializable]
public class UnlockData
{
  public UnlockDataType UnlockType;
  public string UnlockID;
}

[Serializable]
public class StoryDialogDataRuntime
{
  public string ID;
  public List<StoryDialogLine> DialogLineList = new List<StoryDialogLine>();

  /// <summary>
  /// The layout is the ID, then each line encoded with separator2, all joined by separator1 with
  /// none at the end. For example, ID "A" with two lines and separator1 "|" gives "A|l1|l2".
  /// </summary>
  public static string ToString(StoryDialogDataRuntime sddR, string separator1, string separator2)
  {
    StringBuilder outputStr = new StringBuilder();
    outputStr.Append(sddR.ID);
    outputStr.Append(separator1);
    for (int i = 0; i < sddR.DialogLineList.Count; i++)
    {
      outputStr.Append(StoryDialogLine.ToString(sddR.DialogLineList[i], separator2));
      if (i < (sddR.DialogLineList.Count - 1))
      {
        outputStr.Append(separator1);
      }
    }
    return outputStr.ToString();
  }

    public static StoryDialogDataRuntime FromString(string s, string separator1, string separator2)
    {
        // Empty pieces are discarded, so doubled or trailing separators are ignored. The first
        // remaining piece becomes the ID and each later piece becomes a line.
        string[] splitStrings = s.Split(new string[] { separator1 }, StringSplitOptions.None);
        // remove empty strings
        List<string> strings = new List<string>();
        for (int i = 0; i < splitStrings.Length; i++)
        {
            if (string.IsNullOrEmpty(splitStrings[i]) == false)
            {
                strings.Add(splitStrings[i]);
            }
        }

        StoryDialogDataRuntime r = new StoryDialogDataRuntime();
        r.ID = strings[0];
        for (int i = 1; i < strings.Count; i++)
        {
            r.DialogLineList.Add(StoryDialogLine.FromString(strings[i], separator2));
        }
        return r;
    }
}
