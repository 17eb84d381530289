/*
 * Holds the analytics settings as a ScriptableObject asset that is loaded lazily from Resources,
 * and answers platform and timestamp questions for the code that saves sessions. While the asset
 * is missing, the Instance getter retries the load on every access and logs a warning each time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/AnalyticsDataManager", fileName = "AnalyticsDataManager")]
public class AnalyticsDataManager : ScriptableObject
{
	public static string ResourcePath = "AnalyticsDataManager";
	private static AnalyticsDataManager _instance 	= null;
	public static AnalyticsDataManager Instance {
		get {
			if (_instance == null) { LoadInstance(); }
            if (_instance == null) { Debug.LogWarning("Instance is null"); }
			return _instance; 
		}
	}
	public bool AddTimeStampToFilename		     	= true;
	public string TimeStampFormat 			     	= "_yyyy_MM_dd_HH_mm_ss";
	public string FolderInsideDataPath	             = "RuntimeAnalytics";
	public bool LogUnsupportedPlatformsInEditor     = false;
	public List<RuntimePlatform> SupportedPlatforms = new List<RuntimePlatform>{RuntimePlatform.WindowsPlayer};

    static void LoadInstance()
    {
        // Resources.Load returns null when no asset of this type exists under ResourcePath in a
        // Resources folder.
        _instance = Resources.Load<AnalyticsDataManager>(ResourcePath);
    }

    public bool IsCurrentPlatformSupported()
    {
        return SupportedPlatforms.Contains(Application.platform);
    }

    public bool IsCurrentPlatformEditor()
    {
        return Application.platform == RuntimePlatform.WindowsEditor
        ||  Application.platform == RuntimePlatform.OSXEditor
        || Application.platform == RuntimePlatform.LinuxEditor;
    }

    public string GetTimeStamp()
    {
        // Uses local time. The default format gives an underscore-led run of year, month, day,
        // hour, minute and second, so the result can be appended straight to a filename.
        return DateTime.Now.ToString(TimeStampFormat);
    }
}
