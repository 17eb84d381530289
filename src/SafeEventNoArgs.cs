/*
 * Wraps a parameterless event together with a set of its subscribers, so each listener is added at
 * most once. Removing an unknown listener, or invoking with none registered, reports a warning
 * instead, and the event and the set always change together.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class SafeEvent
{
    private event System.Action _onEvent;

    private HashSet<System.Action> _listeners = new HashSet<Action>();

    public SafeEvent()
    {
    }

    public int GetListenerCount()
    {
        return _listeners.Count;
    }

    public bool HasListener(System.Action listener)
    {
        return _listeners.Contains(listener);
    }

    public void AddListener(System.Action listener)
    {
        // Delegates compare by method and target, so the same method on the same instance counts
        // as a duplicate.
        var hasContains = _listeners.Contains(listener);
        if (!hasContains)
        {
            _onEvent += listener;
            _listeners.Add(listener);
        }
        else
            SafeEventMessages.ReportWarning_ListenerExists();
    }

    public void RemoveListener(System.Action listener)
    {
        var hasContains = _listeners.Contains(listener);
        if (hasContains == true)
        {
            _onEvent -= listener;
            _listeners.Remove(listener);
        }
        else
            SafeEventMessages.ReportWarning_ListenerDoesNotExist();
    }

    public void Invoke()
    {
        if (_onEvent != null)
            _onEvent.Invoke();
        else
            SafeEventMessages.ReportWarning_EmptyEventInvoke();
    }

    /// <summary>
    /// Drops every listener at once without any warning.
    /// </summary>
    public void ClearDelegate()
    {
        _onEvent = null;
        _listeners.Clear();
    }
}
