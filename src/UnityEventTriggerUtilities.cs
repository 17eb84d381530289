using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Adds listeners to an EventTrigger from code, one entry per event type.
/// </summary>
public static class UnityEventTriggerUtilities
{
	/// <summary>
	/// The callback joins the trigger's entry for the event type, which is created when missing.
	/// </summary>
	public static void AddTrigger(this EventTrigger trigger, EventTriggerType eventType, UnityAction<BaseEventData> callback)
	{
		EventTrigger.Entry entry = trigger.triggers.Find(e => e.eventID == eventType);
		if (entry == null)
		{
			entry = new EventTrigger.Entry { eventID = eventType };
			trigger.triggers.Add(entry);
		}
		entry.callback.AddListener(callback);
	}
}
