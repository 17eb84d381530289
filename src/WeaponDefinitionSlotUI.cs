/*
 * Shows the weapon definition slot using the shared slot UI base, with a fixed keyboard label plus
 * the definition's icon and durability bar. SetupData stores the instance, and RefreshDurability
 * rereads it whenever durability changes.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class WeaponDefinitionSlotUI : WeaponPartSlotUIBase
{
    [Header("Weapon Definition Slot UI")]
    public GameObject KeyboardTextParent;
    public Text KeyboardText;

    WeaponDefinitionInstance _definitionReference;

    public void Initialize(Int32 playerIndex, Boolean isKeyboardPlayer)
    {
        BaseInitialize(playerIndex, isKeyboardPlayer);

        if (isKeyboardPlayer == true)
        {
            // Always 1, because component slot labels start at 2.
            KeyboardText.text = "1";
            KeyboardTextParent.SetActive(true);
        }
        else
        {
            KeyboardTextParent.SetActive(false);
        }
    }

    public void SetupData(WeaponDefinitionInstance definition, Boolean isAvailable)
    {
        _definitionReference = definition;

        if (definition == null)
        {
            // Set to empty state
            SetupDataBase(null, isAvailable);
        }
        else
        {
            // Populate from definition
            SetupDataBase(definition.Definition.DisplayIconSprite, isAvailable, definition.HasInfiniteDurability);
            RefreshDurability();
        }
    }

    /// <summary>
    /// Has no once-only guard, so every call made without a reference or fill image logs again.
    /// </summary>
    public void RefreshDurability()
    {
        if (_definitionReference != null && DurabilityFilledImage != null)
        {
            SetIsInfinite(_definitionReference.HasInfiniteDurability);
            DurabilityFilledImage.fillAmount = _definitionReference.DurabilityFactor;
        }
        else
        {
            Debug.LogError("ERROR " + (_definitionReference == null ? "Component Reference is null" : "DurabiltiyFilledImage is null"));
        } 
    }
}
