/*
 * Holds named UnityEvents set up in the inspector and fires them by name through TriggerEvent.
 * Start copies the list into a dictionary and keeps the first entry when names repeat, so
 * TriggerEvent finds nothing before Start has run. OnDestroy removes all listeners and drops both
 * collections.
 */
using System.Collections.Generic;

using UnityEngine.Events;
using UnityEngine;

public class InterfaceEventManager : MonoBehaviour
{
    [System.Serializable]
    public class InterfaceEvent
    {
        public string Name = string.Empty;
        public UnityEvent Event = new UnityEvent();

        public void Clear()
        {
            Event.RemoveAllListeners();
            Event = null;
        }
    }

    public List<InterfaceEvent> Events = new List<InterfaceEvent>();
    private Dictionary<string, InterfaceEvent> _eventMap = new Dictionary<string, InterfaceEvent>();

    void Start()
    {
        foreach (InterfaceEvent intEvent in Events)
        {
            if (!_eventMap.ContainsKey(intEvent.Name))
            {
                _eventMap.Add(intEvent.Name, intEvent);
            }
        }
    }

    public bool TriggerEvent(string eventName)
    {
        if (_eventMap.ContainsKey(eventName))
        {
            _eventMap[eventName].Event.Invoke();
            return true;
        }

        // Unknown names return false instead of throwing.
        return false;
    }

    private void OnDestroy()
    {
        for (int i = 0; i < Events.Count; i++)
        {
            Events[i].Clear();
        }

        Events.Clear();
        Events = null;

        _eventMap.Clear();
        _eventMap = null;
    }
}
