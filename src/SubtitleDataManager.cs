/*
 * Holds the subtitle file delimiters in a single asset loaded lazily from Resources, and logs an
 * error when it cannot be found.
 */
using UnityEngine;
using System.Xml.Serialization;

[CreateAssetMenuAttribute(menuName = "Data/Cinematic/Subtitle Data Manager", fileName = "SubtitleDataManager")]
public class SubtitleDataManager : ScriptableObject
{
    public static string ResourcePath = "SubtitleDataManager";
    private static SubtitleDataManager _instance;

    /// <summary>
    /// SubtitleData.ParseFromTextAsset uses these: lines starting with the comment string are
    /// skipped, each character of SplitDelimiter separates fields, and the newline token becomes a
    /// line break.
    /// </summary>
    [Header("Subtitle Settings")]
    public string CommentLineDelimiter = "#";
    public string SplitDelimiter = "$";
    public string NewlineDelimiter = "_n_";

    
    public static SubtitleDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                LoadInstance();

                if (_instance == null)
                {
                    Debug.LogError("SubtitleDataManager instance is null!");   
                }
            }
            return _instance;
        }
    }
    
    private static void LoadInstance()
    {
        _instance = Resources.Load(ResourcePath) as SubtitleDataManager;
    }
}
