/*
 * Fills "$VAR$" markers in text and turns "$NEWLINE$" into line breaks. Custom markers can be
 * passed instead.
 */
using System.Collections.Generic;
using UnityEngine;

public static class StringReplacer {
    
	public const string DEFAULT_VARIABLE_SPLITTER = "$VAR$";
	public const string DEFAULT_NEWLINE_SPLITTER = "$NEWLINE$";

    public static string GetString(string text, List<string> vars)
    {
        return GetString(text, vars, DEFAULT_VARIABLE_SPLITTER, DEFAULT_NEWLINE_SPLITTER);
    }

    public static string GetString(string text, string var)
    {
        return GetString(text, var, DEFAULT_VARIABLE_SPLITTER, DEFAULT_NEWLINE_SPLITTER);
    }
    
    /// <summary>
    /// One value replaces every marker. Several values fill markers in order, and extra markers
    /// stay. "A $VAR$ B $VAR$ C $VAR$" with ["x","y"] gives "A x B y C $VAR$". With a null or empty
    /// list, only newline markers change.
    /// </summary>
    public static string GetString(string text, List<string> vars, string varSplitter, string newLineSplitter)
    {
        if (vars != null)
        {
            if (vars.Count == 1)
            {
                text = text.Replace(varSplitter, vars[0]);
            }
            else if(vars.Count > 1)
            {
                string[] split = text.Split(new string[] { varSplitter }, System.StringSplitOptions.None);
                text = string.Empty;
                for (int i = 0; i < split.Length; i++)
                {
                    text += split[i];
                    if (i < split.Length - 1)
                    {
                        text += i < vars.Count ? vars[i] : varSplitter;
                    }
                }
            }
        }
        text = text.Replace(newLineSplitter, "\n");
        return text;
    }

    public static string GetString(string text, string var, string varSplitter, string newLineSplitter)
    {
        text = text.Replace(varSplitter, var);
        return text;
    }

}
