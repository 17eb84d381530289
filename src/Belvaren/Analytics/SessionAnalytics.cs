/*
 * Holds one session's ID and its ordered event list, and turns them into XML. Each event is copied
 * into plain serializable structs whose dictionaries become arrays of key/data pairs, and the
 * result is passed to XMLUtility.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Analytics
{
    [System.Serializable]
    public class SessionAnalytics
    {
        public string SessionID;
        public List<AnalyticsEvent> SessionEvents = new List<AnalyticsEvent>();

        public SessionAnalytics(string sessionID)
        {
            SessionID = sessionID;
        }

        public string ToXML()
        {
            SessionAnalyticsSave save;
            save.SessionID = this.SessionID;
            // Events keep the order they were reported in; a session with no events still produces
            // a save with an empty array.
            save.Events = new AnalyticsEventSave[SessionEvents.Count];
            for(int i = 0; i < save.Events.Length; i++)
            {
                save.Events[i] = AnalyticsEventSave.FromEvent(SessionEvents[i]);
            }

            return XMLUtility.ToXML(save);
        }

        [System.Serializable]
        public struct AnalyticsEventSave
        {
            public string EventName;
            public KVP[] Data;

            public static AnalyticsEventSave FromEvent(AnalyticsEvent targetEvent)
            {
                AnalyticsEventSave save;
                save.EventName = targetEvent.EventName;
                save.Data = new KVP[targetEvent.EventData.Count];
                int idx = 0;
                // The pairs follow the dictionary's enumeration order.
                foreach (KeyValuePair<string, object> k in targetEvent.EventData)
                {
                    save.Data[idx] = new KVP { Key = k.Key, Data = k.Value };
                    idx++;
                }
                return save;
            }

            [System.Serializable]
            public struct KVP
            {
                public string Key;
                public object Data;
            };

        }

        [System.Serializable]
        public struct SessionAnalyticsSave
        {
            /// <summary>
            /// Root struct handed to XMLUtility; its fields mirror SessionAnalytics with the events
            /// flattened.
            /// </summary>
            public string SessionID;
            public AnalyticsEventSave[] Events;
        }
    }
}
