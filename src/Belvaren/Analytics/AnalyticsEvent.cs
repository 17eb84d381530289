/*
 * A named event with key/value data that the analytics manager builds, can echo to the Unity log,
 * and then stores in a session.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Analytics
{
    [System.Serializable]
    public class AnalyticsEvent
    {
        #region Public Properties
        public string EventName;
        public IDictionary<string, object> EventData;
        #endregion
    
        #region Constructor
        public AnalyticsEvent(string eventName)
        {
            EventName = eventName;
            EventData = new Dictionary<string, object>();
        }
        #endregion

        #region Public Methods
        public void AddEventData(string key, object value)
        {
            // Dictionary.Add throws on a duplicate key, so each key can be added only once per
            // event.
            EventData.Add(key, value);
        }

        public void ReportToUA()
        {
            string output = EventName + " {";
            foreach (KeyValuePair<string, object> kvp in EventData)
            {
                // Pairs are joined with no separator: A=1 and B=2 give "Name {A:1B:2}". Values
                // must be non-null, since ToString is called on each one.
                output += kvp.Key + ":" + kvp.Value.ToString();
            }
            output += "}";
            Debug.Log("Analytics::" + output);
        }
        #endregion
    }
}
