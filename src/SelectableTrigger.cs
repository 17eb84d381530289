/*
 * Fires the trigger when this UI object is selected or, with UseSelect cleared, when it is
 * deselected instead.
 */
using Belvaren.Systems.TriggerEffect;
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectableTrigger : AbstractTrigger, ISelectHandler, IDeselectHandler {

    public bool UseSelect = true;

    public void OnSelect(BaseEventData eventData)
    {
        if(UseSelect)
        {
            Trigger();
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if(!UseSelect)
        {
            Trigger();

        }
    }
}
