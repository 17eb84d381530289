/*
 * Records gameplay analytics per session. CreateSession builds an ID from a player prefix and a
 * persisted counter. ReportEvent and ReportEventRaw append timed events to
 * CurrentSessionAnalytics. EndSession adds a closing event, writes the session as XML into
 * DataPath and hands the file to an external tracker executable. Calls must run in the order
 * create, report, end; an event reported with no open session is dropped with an error.
 * ForceUpload retries every .txt file left in the folder and deletes each one whose tracker run
 * exits with code 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Belvaren.Analytics
{
    public static class AnalyticsManager
    {
        /// <summary>
        /// Starts at -1 and is replaced by the saved counter on the first CreateSession without an
        /// override.
        /// </summary>
        private static int m_nextSessionID = -1;
        private static string m_dataPath;
        private const string EXTENSION = "txt";

        private static string _sessionIDPrefix;
        public static SessionAnalytics CurrentSessionAnalytics;

        /// <summary>
        /// Hold only the latest upload whose deletion waits on the Exited event; a later upload of
        /// that kind replaces them.
        /// </summary>
        static string _lastPath;
        static Process _lastProcess;

        public static string AnalyticsTrackerPath => Path.Combine(Application.streamingAssetsPath, "AnalyticsTracker.exe");
        /// <summary>
        /// Computed once and cached. In the editor the folder sits beside Assets, because it is
        /// placed under the parent of Application.dataPath; in a player it sits inside the data
        /// folder. The folder is created on first access.
        /// </summary>
        public static string DataPath {
            get {
                if (m_dataPath == null)
                {
                    var basePath = Application.dataPath;
                    var useToAbove = AnalyticsDataManager.Instance.IsCurrentPlatformEditor();
                    if(useToAbove)
                        basePath = Directory.GetParent(basePath).FullName;

                    var subDir = AnalyticsDataManager.Instance.FolderInsideDataPath;
                    m_dataPath = Path.Combine(basePath, subDir);
                    if(!Directory.Exists(m_dataPath))
                    {
                        Directory.CreateDirectory(m_dataPath);
                    }
                }
                return m_dataPath;
            }
        }

        /// <summary>
        /// Works as a persisted post-increment: with the counter at 4, this saves 5 and returns 4.
        /// </summary>
        private static int _nextSessionID
        {
            get
            {
                m_nextSessionID++;
                SaveLoadManager.Save("NEXT_SESSION_ID", m_nextSessionID);
                return m_nextSessionID - 1;
            }
        }

        public static int CreateSession(string overrideSessionID = null)
        {
            if (CurrentSessionAnalytics != null)
                Debug.LogError("Starting a new session without ending the previous one!");

            // The prefix is chosen once, from the Steam ID when Steam is up and otherwise from the
            // device ID. The first call after that goes on from the count saved by the last launch.
            if (overrideSessionID == null)
            {
                if (_sessionIDPrefix == null)
                {
                    if (SteamManager.HasRawInstance && SteamManager.Initialized)
                    {
                        _sessionIDPrefix = Steamworks.SteamUser.GetSteamID().ToString();
                    }
                    else
                    {
                        _sessionIDPrefix = SystemInfo.deviceUniqueIdentifier;
                    }

                    SaveLoadManager.Load(SaveLoadDataManager.SESSION_ID_KEY, out m_nextSessionID);
                }
            }
            else
            {
                // An override replaces the prefix for this session and all later ones, and it
                // skips loading the saved counter. If nothing loaded the counter earlier, the
                // first number is -1.
                _sessionIDPrefix = overrideSessionID;
            }

            var sessionID = _nextSessionID;

            // For example, prefix "abc" and number 4 give "abc_4", which also becomes the stem of
            // the saved file's name.
            CurrentSessionAnalytics = new SessionAnalytics(_sessionIDPrefix + "_" + sessionID);
            Debug.Log("Current Session Analytics = NEW");

            ReportEventRaw("SessionStart", new KeyValuePair<string, object>("SessionID", CurrentSessionAnalytics.SessionID));
            return sessionID;
        }

        public static void EndSession(SessionEndReasons reason)
        {
            if (CurrentSessionAnalytics != null)
            {
                ReportEventRaw("SessionEnd", new KeyValuePair<string, object>("SessionEndReason", reason.ToString()));
               
                // The end event is added before saving so that it lands in the file. The session
                // is cleared only afterwards because SaveCurrentSession reads
                // CurrentSessionAnalytics.
                SaveCurrentSession();

                CurrentSessionAnalytics = null;
                Debug.Log("Current Session Analytics = null");
            }

            else
            {
                Debug.LogError("Ending session while CurrentSessionAnalytics is null!");
            }
        }

        public static void SaveCurrentSession()
        {
            if (AnalyticsDataManager.Instance.IsCurrentPlatformSupported())
            {
                var timeStamp = AnalyticsDataManager.Instance.AddTimeStampToFilename ? AnalyticsDataManager.Instance.GetTimeStamp() : string.Empty;
                var filename = CurrentSessionAnalytics.SessionID + timeStamp;
                // With timestamps on, "abc_4" becomes "abc_4<stamp>.txt". ChangeExtension replaces
                // anything after a final dot, so the stamp format must not contain a dot.
                filename = Path.ChangeExtension(filename, EXTENSION);
                var path = Path.Combine(DataPath, filename);
                File.WriteAllText(path, CurrentSessionAnalytics.ToXML());
               
                // Does not wait, so the tracker runs alongside the game, and Proc_Exited deletes
                // the file if the tracker exits with code 1.
                UploadSession(path, true, false);
            }
            else if (Application.isEditor && !AnalyticsDataManager.Instance.LogUnsupportedPlatformsInEditor)
                Debug.LogWarning("Saving Analytics Session: Unsupported in editor - will not be saved");
            else
                Debug.LogError("Saving Analytics Session: Unsupported platform \"" + Application.platform + "\" - nothing will be saved");

        }

        public static void ForceUpload()
        {
            if (AnalyticsDataManager.Instance.IsCurrentPlatformSupported())
            {
                foreach (var file in Directory.GetFiles(DataPath))
                {
                    if (Path.GetExtension(file) == $".{EXTENSION}")
                    {
                        UploadSession(file, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the tracker with the quoted file path as its only argument and no window. When
        /// waiting, it reads the exit code directly. When not waiting, the check is deferred to
        /// Proc_Exited if deleteAfterSuccess is set, and the result is ignored otherwise.
        /// </summary>
        static void UploadSession(string path, bool deleteAfterSuccess = false, bool waitForExit = true)
        {
            var myprocess = new ProcessStartInfo();

            myprocess.FileName = AnalyticsTrackerPath;
            myprocess.Arguments = $"\"{path}\"";
            myprocess.WindowStyle = ProcessWindowStyle.Hidden;
            myprocess.CreateNoWindow = true;
            myprocess.UseShellExecute = false;
            myprocess.CreateNoWindow = true;

            int exitCode = -1;
            var proc = Process.Start(myprocess);
            {
                if (waitForExit)
                {
                    proc.WaitForExit();
                    exitCode = proc.ExitCode;
                    proc.Dispose();
                }
                else if(deleteAfterSuccess)
                {
                    _lastProcess = proc;
                    _lastPath = path;
                    proc.Exited += Proc_Exited;
                    // Exited is raised only once EnableRaisingEvents is true, and its handler runs
                    // on a thread-pool thread rather than Unity's main thread.
                    proc.EnableRaisingEvents = true;
                }
            }

            // Exit code 1 counts as a successful upload; any other code leaves the file in place
            // for a later ForceUpload.
            if (waitForExit && exitCode == 1 && deleteAfterSuccess)
                File.Delete(path);
        }

        private static void Proc_Exited(object sender, EventArgs e)
        {
            // Reads the shared static fields rather than the sender, so it checks whichever
            // deferred upload was started last.
            if(_lastProcess.ExitCode == 1)
            {
                File.Delete(_lastPath);
            }
        }

        /// <summary>
        /// Works like ReportEventRaw but takes enum keys converted with ToString. It echoes the
        /// event to the log before the Time entry is added, so the logged line carries no time.
        /// </summary>
        public static void ReportEvent(AnalyticsEventType eventType, params KeyValuePair<DataKey, object>[] eventData)
        {
            if (CurrentSessionAnalytics != null)
            {
                var analyticEvent = new AnalyticsEvent(eventType.ToString());
                foreach (var kvp in eventData)
                {
                    analyticEvent.AddEventData(kvp.Key.ToString(), kvp.Value);
                }
                analyticEvent.ReportToUA();
                //Our Analytics Stuff
                analyticEvent.AddEventData("Time", Time.realtimeSinceStartup);
                CurrentSessionAnalytics.SessionEvents.Add(analyticEvent);
            }
            else
            {
                Debug.LogError("Reporting event " + eventType.ToString() + " while CurrentSessionAnalytics is null!");
            }
        }

        public static void ReportEventRaw(string eventType, params KeyValuePair<string, object>[] eventData)
        {
            if (CurrentSessionAnalytics != null)
            {
                var analyticEvent = new AnalyticsEvent(eventType);
                foreach (var kvp in eventData)
                {
                    analyticEvent.AddEventData(kvp.Key, kvp.Value);
                }
                //Our Analytics Stuff
                analyticEvent.AddEventData("Time", Time.realtimeSinceStartup);
                CurrentSessionAnalytics.SessionEvents.Add(analyticEvent);
            }
            else
            {
                Debug.LogError("Reporting event " + eventType.ToString() + " while CurrentSessionAnalytics is null!");
            }
        }
    }
}
