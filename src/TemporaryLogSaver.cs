/*
 * Keeps a timestamped copy of the player log when the application quits. Awake keeps the object
 * alive across scene loads only if the running platform is in SupportedPlatforms, and destroys it
 * otherwise, so with an empty list it never survives. The copy itself runs only on the Windows
 * player, reading output_log.txt from the data folder.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

/// <summary>
/// Copies the player log to a timestamped file when the application quits,
/// so that logs of earlier sessions are kept for diagnosing problems.
/// </summary>
public class TemporaryLogSaver : MonoBehaviour
{
    /// <summary>
    /// Appended between the log name and the extension, giving one-second resolution; two copies
    /// made within the same second hit the existing-file check.
    /// </summary>
    public string DateTimeFormat = "_yyyy_MM_dd_HH_mm_ss";

    public List<RuntimePlatform> SupportedPlatforms = new List<RuntimePlatform>();

    [ContextMenu("Test Time")]
    public void TestTime()
    {
        Debug.LogWarning(DateTime.Now.ToString(DateTimeFormat));
    }

    public bool CheckRuntimePlatform()
    {
        return CheckPlatform(Application.platform);
    }

    public bool CheckPlatform(RuntimePlatform platform)
    {
        if (SupportedPlatforms.Contains(platform))
        {
            return true;
        }
        else
        {
            Debug.LogWarning("TemporaryLogSaver: Unsupported platform \"" + platform + "\"");
            return false;
        }
    }

    void Awake()
    {
        if (CheckRuntimePlatform())
        {
            // Lets the object reach OnApplicationQuit even after scene changes.
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void DuplicateLog()
    {
        // Any IO failure is logged rather than thrown, so quitting is not interrupted.
        try
        {

            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                string logDirectory = Application.dataPath;
                string logName = "output_log";
                string logExtension = ".txt";
                string logFullName = Path.Combine(logDirectory, logName + logExtension);

                if (File.Exists(logFullName))
                {
                    string newFilePath = Path.Combine(logDirectory, logName + DateTime.Now.ToString(DateTimeFormat) + logExtension);

                    // File.Copy without overwrite would throw on an existing target; checking
                    // first turns that case into a logged error.
                    if (!File.Exists(newFilePath))
                    {
                        File.Copy(logFullName, newFilePath);
                    }
                    else
                    {
                        Debug.LogError("File already exists: \"" + newFilePath + "\"");
                    }
                }
                else
                {
                    Debug.LogWarning("File does not exist \"" + logFullName + "\"");
                }
            }
            else
            {
                Debug.LogWarning("DuplicateLog: Unsupported platform \"" + Application.platform + "\"");
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    void OnApplicationQuit()
    {
        DuplicateLog();
    }
}
