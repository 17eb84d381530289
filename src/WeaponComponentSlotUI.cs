/*
 * Shows one weapon component slot on top of the shared slot UI base, with a number label for
 * keyboard players plus the current component's icon and durability bar. SetupData stores the
 * instance and sets the visual state. RefreshDurability rereads that stored instance when
 * durability changes.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class WeaponComponentSlotUI : WeaponPartSlotUIBase
{
    [Header("Weapon Component Slot UI")]
    public GameObject KeyboardTextParent;
    public Text KeyboardText;

    WeaponComponentInstance _componentReference;

    /// <summary>
    /// mappedSlotIndex is used only for display, as the keyboard label.
    /// </summary>
    public void Initialize(Int32 playerIndex, Int32 mappedSlotIndex, Boolean isKeyboardPlayer)
    {
        BaseInitialize(playerIndex, isKeyboardPlayer);

        if (isKeyboardPlayer == true)
        {
            KeyboardText.text = mappedSlotIndex.ToString();
            KeyboardTextParent.SetActive(true);
        }
        else
        {
            KeyboardTextParent.SetActive(false);
        }
    }

    public void SetupData(WeaponComponentInstance component, Boolean isAvailable)
    {
        _componentReference = component;

        if (component == null)
        {
            // Set to empty state
            SetupDataBase(null, isAvailable);
        }
        else
        {
            // Populate from component
            SetupDataBase(component.Component.DisplayIconSprite, isAvailable, component.HasInfiniteDurability);
            RefreshDurability();
        }
    }

    /// <summary>
    /// Static, so the missing-reference error is logged once across all component slot UIs.
    /// </summary>
    static bool _didLogCompRefMissing = false;
    public void RefreshDurability()
    {
        if (_componentReference != null && DurabilityFilledImage != null)
        {
            SetIsInfinite(_componentReference.HasInfiniteDurability);            
            DurabilityFilledImage.fillAmount = _componentReference.DurabilityFactor;
        }
        else if(_didLogCompRefMissing == false)
        {
            Debug.LogError("ERROR " + (_componentReference == null ? "Component Reference is null" : "DurabiltiyFilledImage is null"));
            _didLogCompRefMissing = true;
        }
    }
}
