/*
 * Keeps one slot UI per visible passive ability of a player. Setup creates slots for the abilities
 * already present, then subscribes to the controller's add and remove events so slots are created
 * or destroyed as abilities change. Unsetup unsubscribes but leaves the existing slots in place.
 * Abilities with IsVisibleInUI false never get a slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPassiveAbilityDisplay : MonoBehaviour
{
    [Header("Edit-time")]
    public RectTransform PassiveAbilitySlotTransformParent;
    public GameObject PassiveAbilitySlotUIPrefab;

    public List<UIPassiveAbilitySlot> UIPassiveAbilitySlots = new List<UIPassiveAbilitySlot>();

    public void Setup(PlayerInterface playerInterface)
    {
        List<AbstractPassiveAbility> currentAbilities = playerInterface.PassiveAbilityController.PassiveAbilitiesList;
        
        for (int i = 0; i < currentAbilities.Count; i++)
        {
            OnAbilityAddedListener(currentAbilities[i]);
        }
        
        playerInterface.PassiveAbilityController.OnAbilityAdded.AddListener(OnAbilityAddedListener);
        playerInterface.PassiveAbilityController.OnAbilityRemoved.AddListener(OnAbilityRemovedListener);
    }

    /// <summary>
    /// Linear search by ability ID that returns the first matching index, or -1 when none matches.
    /// </summary>
    public int GetSlotForAbility(string abilityID)
    {
        for (int i = 0; i < UIPassiveAbilitySlots.Count; i++)
        {
            if (UIPassiveAbilitySlots[i].MyAbility.ID.Equals(abilityID))
            {
                return i;
            }
        }

        return -1;
    }

    private void OnAbilityAddedListener(AbstractPassiveAbility ability)
    {
        if (ability.IsVisibleInUI)
        {
            // Instantiated under the slot parent; the local position and scale are then reset so
            // the layout starts from a neutral transform.
            var ui = Instantiate(PassiveAbilitySlotUIPrefab, PassiveAbilitySlotTransformParent);
            var t = ui.transform;
            t.localPosition = Vector3.zero;
            t.localScale = Vector3.one;

            var slot = ui.GetComponent<UIPassiveAbilitySlot>();
            slot.Setup(ability);

            UIPassiveAbilitySlots.Add(slot);
        }
    }

    private void OnAbilityRemovedListener(AbstractPassiveAbility ability)
    {
        if (ability.IsVisibleInUI)
        {
            // Lookup is by ID, so when IDs repeat, the first matching slot is removed.
            int slot = GetSlotForAbility(ability.ID);
            if (slot >= 0)
            {
                var uiSlot = UIPassiveAbilitySlots[slot];
                uiSlot.Unsetup(ability);
                UIPassiveAbilitySlots.RemoveAt(slot);
                Destroy(uiSlot.gameObject);
            }
            else
            {
                // Reached when a visible ability is removed without a slot, for example when it
                // was added before Setup subscribed and was not in the list at that time.
                Debug.LogError("Error - no slot with ability \"" + ability.ID + "\" found");
            }
        }
    }

    /// <summary>
    /// Slots are not cleared here, and Setup does not clear UIPassiveAbilitySlots before adding
    /// slots for the current abilities.
    /// </summary>
    public void Unsetup(PlayerInterface playerInterface)
    {
        playerInterface.PassiveAbilityController.OnAbilityAdded.RemoveListener(OnAbilityAddedListener);
        playerInterface.PassiveAbilityController.OnAbilityRemoved.RemoveListener(OnAbilityRemovedListener);
    }
}
