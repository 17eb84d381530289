/*
 * Typed event wrappers for one to four arguments. Each keeps a HashSet of listeners next to a
 * private multicast delegate, so a delegate is subscribed at most once and removing an unknown
 * delegate is refused. Misuse is not thrown; it is reported through SafeEventMessages, whose
 * static flags switch each warning on or off for every SafeEvent at once, and by default only the
 * empty-invoke warning is off. Invoke calls subscribers in the order they were added.
 * ClearDelegate empties both stores together so they stay in step.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class SafeEventMessages
{
	public const string WarningMessage_ListenerExists = "Prevented adding duplicate listener.";
	public const string WarningMessage_ListenerDoesNotExist = "Prevented removing non-existant listener.";
	public const string WarningMessage_EmptyEventInvoke = "No events subscribed to invoke event.";

	/// <summary>
	/// These are mutable statics shared by all SafeEvent instances, so setting one to false
	/// silences that warning everywhere.
	/// </summary>
	public static bool IsReporting_ListenerExists = true;
	public static bool IsReporting_ListenerDoesNotExist = true;
	public static bool IsReporting_EmptyEventInvoke = false;

	public static void ReportWarning_ListenerExists()
	{
		if(IsReporting_ListenerExists)
			Debug.LogWarning(WarningMessage_ListenerExists);
	}

	public static void ReportWarning_ListenerDoesNotExist()
	{
		if(IsReporting_ListenerDoesNotExist)
			Debug.LogWarning(WarningMessage_ListenerDoesNotExist);
	}

	public static void ReportWarning_EmptyEventInvoke()
	{
		if(IsReporting_EmptyEventInvoke)
			Debug.LogWarning(WarningMessage_EmptyEventInvoke);
	}
}

public class SafeEvent<T1, T2, T3, T4> 
{
	/// <summary>
	/// The HashSet uses delegate equality, which matches the same method on the same target. Two
	/// separate lambdas with identical bodies therefore count as different listeners.
	/// </summary>
	private HashSet<Action<T1, T2, T3, T4>> _listeners = new HashSet<Action<T1, T2, T3, T4>>();
	private event Action<T1, T2, T3, T4> _onEvent;

	public int GetListenerCount()
	{
		return _listeners.Count;
	}

	public void AddListener(Action<T1, T2, T3, T4> listener)
	{
		if(!_listeners.Contains(listener))
		{
			// The set and the delegate are changed together in every method of this class, so
			// GetListenerCount matches the number of subscriptions held in _onEvent.
			_onEvent += listener;
			_listeners.Add(listener);
		}
		else
		{
			SafeEventMessages.ReportWarning_ListenerExists();
		}
	}

	public void RemoveListener(Action<T1, T2, T3, T4> listener)
	{
		if(_listeners.Contains(listener))
		{
			// Removing a delegate the set holds drops its single subscription, which leaves
			// _onEvent null after the last removal.
			_onEvent -= listener;
			_listeners.Remove(listener);
		}
		else
		{
			SafeEventMessages.ReportWarning_ListenerDoesNotExist();
		}
	}

	public void Invoke(T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4)
	{
		// A null delegate means no subscribers. The multicast call is made directly, so a listener
		// that throws stops the ones after it.
		if(_onEvent != null)
		{
			_onEvent(parameter1, parameter2, parameter3, parameter4);
		}
		else
		{
			SafeEventMessages.ReportWarning_EmptyEventInvoke();
		}
	}

	public void ClearDelegate()
	{
		_onEvent = null;
		_listeners.Clear();
	}

}

/// <summary>
/// This has the same contract as the four-argument version, plus HasListener, which checks
/// membership before adding or removing without raising a warning.
/// </summary>
public class SafeEvent<T1, T2, T3>
{
	private HashSet<Action<T1, T2, T3>> _listeners = new HashSet<Action<T1, T2, T3>>();
	private event Action<T1, T2, T3> _onEvent;

	public int GetListenerCount()
	{
		return _listeners.Count;
	}

	public bool HasListener( Action<T1, T2, T3> listener )
	{
		return _listeners.Contains( listener );
	}

	public void AddListener(Action<T1, T2, T3> listener)
	{
		if(!_listeners.Contains(listener))
		{
			_onEvent += listener;
			_listeners.Add(listener);
		}
		else
		{
			SafeEventMessages.ReportWarning_ListenerExists();
		}
	}

	public void RemoveListener(Action<T1, T2, T3> listener)
	{
		if(_listeners.Contains(listener))
		{
			_onEvent -= listener;
			_listeners.Remove(listener);
		}
		else
		{
			SafeEventMessages.ReportWarning_ListenerDoesNotExist();
		}
	}

	public void Invoke(T1 parameter1, T2 parameter2, T3 parameter3)
	{
		if(_onEvent != null)
		{
			_onEvent(parameter1, parameter2, parameter3);
		}
		else
		{
			SafeEventMessages.ReportWarning_EmptyEventInvoke();
		}
	}

	public void ClearDelegate()
	{
		_onEvent = null;
		_listeners.Clear();
	}
}

public class SafeEvent<T1, T2>
{
	private HashSet<Action<T1, T2>> _listeners = new HashSet<Action<T1, T2>>();
	private event Action<T1, T2> _onEvent;

	public int GetListenerCount()
	{
		return _listeners.Count;
	}

	public bool HasListener( Action<T1, T2> listener )
	{
		return _listeners.Contains( listener );
	}

	public void AddListener(Action<T1, T2> listener)
	{
		if(!_listeners.Contains(listener))
		{
			_onEvent += listener;
			_listeners.Add(listener);
		}
		else
		{
			SafeEventMessages.ReportWarning_ListenerExists();
		}
	}

	public void RemoveListener(Action<T1, T2> listener)
	{
		if(_listeners.Contains(listener))
		{
			_onEvent -= listener;
			_listeners.Remove(listener);
		}
		else
		{
			SafeEventMessages.ReportWarning_ListenerDoesNotExist();
		}
	}

	public void Invoke(T1 parameter1, T2 parameter2)
	{
		if(_onEvent != null)
		{
			_onEvent(parameter1, parameter2);
		}
		else
		{
			SafeEventMessages.ReportWarning_EmptyEventInvoke();
		}
	}

	public void ClearDelegate()
	{
		_onEvent = null;
		_listeners.Clear();
	}
}

public class SafeEvent<T>
{
	private HashSet<Action<T>> _listeners = new HashSet<Action<T>>();
	private event Action<T> _onEvent;

	public int GetListenerCount()
	{
		return _listeners.Count;
	}

	public bool HasListener( Action<T> listener )
	{
		return _listeners.Contains( listener );
	}

	public void AddListener(Action<T> listener)
	{
		if(!_listeners.Contains(listener))
		{
			_onEvent += listener;
			_listeners.Add(listener);
		}
		else
		{
			SafeEventMessages.ReportWarning_ListenerExists();
		}
	}

	public void RemoveListener(Action<T> listener)
	{
		if(_listeners.Contains(listener))
		{
			_onEvent -= listener;
			_listeners.Remove(listener);
		}
		else
		{
			SafeEventMessages.ReportWarning_ListenerDoesNotExist();
		}
	}

	public void Invoke(T parameter)
	{
		if(_onEvent != null)
		{
			_onEvent(parameter);
		}
		else
		{
			SafeEventMessages.ReportWarning_EmptyEventInvoke();
		}
	}

	public void ClearDelegate()
	{
		_onEvent = null;
		_listeners.Clear();
	}
}
