/*
 * Parses a subtitle text asset into timed lines. Each non-comment line holds start time, end time
 * and text, split by delimiters read from SubtitleDataManager. Lines that fail to parse are logged
 * and skipped, so parsing continues with the rest of the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[CreateAssetMenu(menuName = "Data/Cinematic/Subtitle Data", fileName = "SubtitleData")]
public class SubtitleData : ScriptableObject
{
    public List<SubtitleLineData> Lines = new List<SubtitleLineData>();


    public void ParseFromTextAsset(TextAsset asset)
    {
        // Splitting on every newline character, for example both \r and \n, leaves empty entries,
        // which the check below skips.
        string[] lines = asset.text.Split(Environment.NewLine.ToCharArray());

        Lines.Clear();

        var commentLineDelimiter = SubtitleDataManager.Instance.CommentLineDelimiter;
        char[] splitDelimiter = SubtitleDataManager.Instance.SplitDelimiter.ToCharArray();
        string newlineDelimiter = SubtitleDataManager.Instance.NewlineDelimiter;
        
        
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            if (string.IsNullOrEmpty(line))
            {
                continue;
            }

            if (line.StartsWith(commentLineDelimiter))
            {
                continue;
            }

            // Every delimiter character splits the line, and only the first three parts are used,
            // so text containing the delimiter is cut short.
            var arr = line.Split(splitDelimiter);

            if (arr.Length < 3)
            {
                // Here i is the zero-based index in the split array, including any empty entries.
                Debug.LogError("Error in line " + i + " - not enough arguments: " + arr.Length + " required 3", this);
            }
            else
            {
                try
                {
                    var data = new SubtitleLineData();

                    data.StartTime = ParseTime(arr[0]);
                    data.EndTime = ParseTime(arr[1]);
                    data.Text = arr[2];

                    // The newline token inside the text becomes a real line break, for example
                    // "Hi_n_there" with the default token.
                    data.Text = data.Text.Trim().Replace(newlineDelimiter, Environment.NewLine);
                    

                    Lines.Add(data);    
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }                
            }
        }
    }

    /// <summary>
    /// Expects the form minutes:seconds,fraction. A time without ':' or ',' makes Substring or
    /// float.Parse throw, and the caller's catch then drops that line.
    /// </summary>
    private float ParseTime(string time)
    {
        int firstDelimiterIndex = time.IndexOf(":");
        int secondDelimiterIndex = time.IndexOf(",");

        string value1 = time.Substring(0, firstDelimiterIndex);
        string value2 = time.Substring(firstDelimiterIndex + 1, secondDelimiterIndex - firstDelimiterIndex - 1);
        string value3 = time.Substring(secondDelimiterIndex + 1).Trim();

        // The fraction is scaled by its digit count. For example, "01:23,450" gives 60 + 23 +
        // 450/1000 = 83.45 seconds.
        float result = (float.Parse(value1) * 60.0f) + float.Parse(value2) + float.Parse(value3) / Mathf.Pow(10.0f, value3.Length);

        return result;
    }
}
