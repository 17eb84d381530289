/*
 * Spawns world-space floating text for player events: equipping an item, gaining a passive
 * ability, and picking up credits. SetupEvents subscribes the two listeners to the player's item
 * manager and passive ability controller. PickupCredits is called directly. Each path reuses one
 * shared StringBuilder to build its message and shows it only while text is allowed and the player
 * is not in setup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Utilities;

/// <summary>
/// Manages all UI and in game floating text in the Entity. This is responsible for
/// managing and cleaning up all text used.
/// </summary>
/// <remarks>Created 06-26-2017</remarks>
public class PlayerEntityFloatingTextManager : EntityFloatingTextManager
{
    protected PlayerInterface _playerInterface;

    /// <summary>
    /// The entity interface must be a PlayerInterface; otherwise the cast below yields null and the
    /// following member accesses throw.
    /// </summary>
    protected override void SetupEvents()
    {
        base.SetupEvents();

        _playerInterface = _entityInterface as PlayerInterface;

        PlayerItemManager itemManager = _playerInterface.ItemManager;
        itemManager.OnItemEquipped.AddListener(OnItemEquippedListener);
        _playerInterface.PassiveAbilityController.OnAbilityAdded.AddListener(OnPassiveAbilityAddedListener);
    }

    private void OnPassiveAbilityAddedListener(AbstractPassiveAbility passiveAbility)
    {
        // Abilities also need AllowFloatingTextOnSetup set, on top of the checks shared with the
        // other messages.
        if (CanShowTexts && !_playerInterface.IsInSetup && _didSetup && passiveAbility.AllowFloatingTextOnSetup)
        {
            // The builder is created once and cleared on later calls, so messages do not allocate
            // a new builder each time.
            if (_builder == null)
            {
                _builder = new System.Text.StringBuilder();
            }
            else
            {
                _builder.Remove(0, _builder.Length);
            }

            _builder.Append("Obtained ");
            _builder.Append(passiveAbility.DisplayName);
            // Uses the passive ability manager's color for this message, with the trailing
            // arguments at their sentinel values.
            WorldSpaceFloatingTextManager.Instance.SpawnText(_entityInterface.ObjectTransform, true, _builder.ToString(), 
                PassiveAbilityDataManager.Instance.FloatingTextColor, false, false, -1f, -1);
        }
    }

    private void OnItemEquippedListener(EquippableItem item, EquippableItemSlotType slotType)
    {
        if(CanShowTexts && !_playerInterface.IsInSetup && _didSetup)
        {
            if (_builder == null)
            {
                _builder = new System.Text.StringBuilder();
            }
            else
            {
                _builder.Remove(0, _builder.Length);
            }

            _builder.Append("Equipped ");
            _builder.Append(item.Data.DisplayName);
            // Spawns through the overload without a color, so equip messages use whatever default
            // that method applies.
            WorldSpaceFloatingTextManager.Instance.SpawnText(_entityInterface.ObjectTransform, true, _builder.ToString(), false);
        }
    }

    public void PickupCredits(int amount)
    {
        if (CanShowTexts && !_playerInterface.IsInSetup && _didSetup)
        {
            if (_builder == null)
            {
                _builder = new System.Text.StringBuilder();
            }
            else
            {
                _builder.Remove(0, _builder.Length);
            }

            _builder.Append(CreditsDataManager.Instance.FloatingDisplayPrefix);
            _builder.Append(amount.ToString());
            // Only amounts above 1 take the plural suffix, so 5 reads as prefix, "5", plural
            // suffix, while 1, 0 and negatives take the single suffix.
            if (amount > 1)
            {
                _builder.Append(CreditsDataManager.Instance.FloatingDisplaySuffixMultiple);
            }
            else
            {
                _builder.Append(CreditsDataManager.Instance.FloatingDisplaySuffixSingle);
            }
            // Tags the text with the Credits source and uses the credits data manager's color.
            WorldSpaceFloatingTextManager.Instance.SpawnText(FloatingTextSource.Credits, _entityInterface.ObjectTransform, true, _builder.ToString(),
                CreditsDataManager.Instance.FloatingDisplayColor);
        }
    }
}
