/*
 * Fires the trigger from player focus events. By default it fires when a player gains focus. With
 * TriggerOnLoseFocus set, it fires only once every focusing player has lost focus. FocusedCount
 * tracks overlapping focuses, and interacting does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using StatSystem;

namespace Belvaren.Systems.TriggerEffect
{
    public class InteractFocusTrigger : AbstractTrigger, IInteractable
    {
        public int FocusedCount = 0;
        public bool TriggerOnLoseFocus = false;

        public void OnFocused(PlayerInterface playerInterface)
        {
            FocusedCount++;
            if (!TriggerOnLoseFocus && FocusedCount > 0)
            {
                Trigger(playerInterface.gameObject);
            }
        }

        public void OnInteract(PlayerInterface playerInterface)
        {
            //noop
        }

        public void OnInteractContinuous(PlayerInterface playerInterface)
        {
            //noop
        }

        public void OnLoseFocus(PlayerInterface playerInterface)
        {
            // Clamped at zero, so an unmatched lose-focus call cannot push the count below zero
            // and hold back a later trigger.
            FocusedCount = Mathf.Max(0, FocusedCount - 1);
            if (TriggerOnLoseFocus && FocusedCount <= 0)
            {
                Trigger(playerInterface.gameObject);
            }
        }
    }
}
