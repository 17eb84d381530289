/*
 * Raises the event named EventName on a TargetInterface's event manager when triggered. The
 * interface is either assigned in the inspector or found at runtime by SetInterface.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class SendInterfaceEventEffect : AbstractEffect
    {

        public TargetInterface Interface;
        public string EventName = string.Empty;




        /// <summary>
        /// Searches the given object and its parents. If nothing is found, the Interface already
        /// assigned is kept.
        /// </summary>
        public void SetInterface(GameObject gameObject)
        {
            TargetInterface foundInterface = gameObject.GetComponentInParent<TargetInterface>();

            if(foundInterface != null)
            {
                Interface = foundInterface;
            }
        }

        /// <summary>
        /// Does nothing unless Interface and its EventManager are both set.
        /// </summary>
        public override void Trigger(GameObject gameObject)
        {
            if(Interface != null)
            {
                InterfaceEventManager eventManager = Interface.EventManager;
                if(eventManager != null)
                {
                    eventManager.TriggerEvent(EventName);
                }
            }
        }
    }
}
