/*
 * Benchmarks several ways of finding a substring. ExecuteTest runs each method Count times on the
 * Source and Search fields and logs a running hit total with the elapsed real time. FastIndexOf is
 * a hand-written ordinal search: it scans for the pattern's first character, checks the second,
 * then compares the rest. CustomContains instead counts matches by removing the pattern and
 * measuring how much the length shrank.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class StringSearchTester : MonoBehaviour
{
    [Header("Debug")] 
    public int Result = 0;
    public string Source = "te1te2te3te4 test te5";
    public string Search = "test";
    public int Count = 1000;

    public bool CustomContains(string source, string search)
    {

        // The removed length divided by the pattern length gives the match count, computed in int
        // arithmetic before the float conversion. With the defaults, 21 - 17 = 4 and 4 / 4 = 1, so
        // the result is true only when two or more non-overlapping matches exist.
        float occurrences = ( source.Length - source.Replace(search, string.Empty).Length ) / search.Length;

        return occurrences > 1;
    }
    
    public static int FastIndexOf(string source, string pattern)
    {
        if (pattern == null) {throw new ArgumentNullException();}

        if (pattern.Length == 0) { return 0; }
        if (pattern.Length == 1) { return source.IndexOf(pattern[0]);}

        // This is the number of valid start positions. For example, a 21-character source and a
        // 4-character pattern give 18 (starts 0 to 17), while a pattern longer than the source
        // gives less than 1.
        int limit = source.Length - pattern.Length + 1; //indexOf max length
        if (limit < 1) { return -1; }

        // Store first 2 characters of pattern for faster lookup
        char char0 = pattern[0];
        char char1 = pattern[1];

        // Find the first occurance of the first character
        int firstIndex = source.IndexOf(char0, 0, limit);
        while (firstIndex != -1)
        {
            // Check for the second character
            if (source[firstIndex + 1] != char1)
            {
                // A count of limit - firstIndex - 1 keeps the search window ending at limit. No
                // candidate start then has too little room for the whole pattern, which also keeps
                // the indexing below in range.
                firstIndex = source.IndexOf(char0, firstIndex + 1, limit - firstIndex - 1);
                continue;
            }

            // Check the rest of the pattern, first 2 characters are already checked so start from index 2 
            bool match = true;
            for (int index = 2; index < pattern.Length; index++)
            {
                if (source[firstIndex + index] != pattern[index])
                {
                    match = false;
                    break;
                }
            }

            // Check if pattern exists
            if (match) { return firstIndex; }

            // Find the next location
            firstIndex = source.IndexOf(char0, firstIndex + 1, limit - firstIndex - 1);
        }

        return -1;
    }

    [ContextMenu("Search")]
    public void ExecuteTest()
    {
        // Result is zeroed only here and keeps adding across all six loops, so each log line shows
        // a cumulative total rather than that method's own hits.
        Result = 0;
        float timeStamp = Time.realtimeSinceStartup;
        for (int x = 0; x < Count; x++)
        {
            Result += CustomContains(Source,Search) ? 1 : 0;
        }
        Debug.Log(Result + " Custom() " + (Time.realtimeSinceStartup-timeStamp).ToString("0.00000000"));
        
        timeStamp = Time.realtimeSinceStartup;
        for (int x = 0; x < Count; x++)
        {
            Result += Source.IndexOf(Search) > -1 ? 1 : 0;
        }
        Debug.Log(Result + " IndexOf() " + (Time.realtimeSinceStartup-timeStamp).ToString("0.00000000"));
        
        timeStamp = Time.realtimeSinceStartup;
        for (int x = 0; x < Count; x++)
        {
            Result += Source.IndexOf(Search, StringComparison.Ordinal) > -1 ? 1 : 0;
        }
        Debug.Log(Result + " IndexOf(Ordinal) " + (Time.realtimeSinceStartup-timeStamp).ToString("0.00000000"));

        timeStamp = Time.realtimeSinceStartup;
        for (int x = 0; x < Count; x++)
        {
            Result += Source.Contains(Search) ? 1 : 0;
        }
        Debug.Log(Result + " Contains() " + (Time.realtimeSinceStartup-timeStamp).ToString("0.00000000"));
        
        timeStamp = Time.realtimeSinceStartup;
        for (int x = 0; x < Count; x++)
        {
            Result += FastIndexOf(Source,Search) > -1 ? 1 : 0;
        }
        Debug.Log(Result + " FastIndexOf() " + (Time.realtimeSinceStartup-timeStamp).ToString("0.00000000"));
        
        timeStamp = Time.realtimeSinceStartup;
        Regex r = new Regex(Source);
        for (int x = 0; x < Count; x++)
        {
            Result += r.IsMatch(Search) ? 1 : 0;
        }
        Debug.Log(Result + " Regex.IsMatch() " + (Time.realtimeSinceStartup-timeStamp).ToString("0.00000000"));
        
        
    }
    
}
