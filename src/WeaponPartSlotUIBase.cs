/*
 * Provides the shared look and behavior of weapon part slot UIs. BaseInitialize tints the slot
 * with the player's trail color and shows either the keyboard or the controller objects.
 * SetupDataBase moves the slot between Slotted, None and NotAvailable, toggling the matching
 * object lists and raising OnSlotStateChanged only when the state changes. Selection and part
 * cycling raise UnityEvents, and the controller-only events are skipped for the keyboard player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A concrete subclass lets a UnityEvent carrying an Int32 be serialized and wired in the
/// inspector.
/// </summary>
[Serializable]
public class IntEvent : UnityEvent<Int32> { }

public abstract class WeaponPartSlotUIBase : MonoBehaviour
{
    /// <summary>
    /// OnSlotStateChanged sends these numeric values, so renumbering them changes what listeners
    /// receive.
    /// </summary>
    public enum SlotState
    {
        Slotted = 0,
        None = 1,
        NotAvailable = 2,
        Undefined = 3
    }

    public ColorShiftControl ColorShiftControl;
    public Image IconImage;
    public Image DurabilityFilledImage;

    /// <summary>
    /// Starts as Undefined, which no setup call produces, so the first SetupDataBase always applies
    /// its object lists and raises the event.
    /// </summary>
    public SlotState CurrentSlotState = SlotState.Undefined;

    public List<GameObject> ObjectsToActivateIfPresent = new List<GameObject>();
    public List<GameObject> ObjectsToActivateIfNone = new List<GameObject>();
    public List<GameObject> ObjectsToActivateIfNotAvailable = new List<GameObject>();
    public List<GameObject> ObjectsToActivateIfInfinite = new List<GameObject>();

    public UnityEvent OnSelected = new UnityEvent();
    public UnityEvent OnDeselected = new UnityEvent();

    public UnityEvent OnPreviousComponentSelected = new UnityEvent();
    public UnityEvent OnNextComponentSelected = new UnityEvent();

    public List<GameObject> ControllerObjects = new List<GameObject>();
    public List<GameObject> KeyboardObjects = new List<GameObject>();

    public UnityEvent OnSelectedController = new UnityEvent();
    public UnityEvent OnDeselectedController = new UnityEvent();

    public IntEvent OnSlotStateChanged = new IntEvent();

    protected Boolean _isKeyboardPlayer;
    /// <summary>
    /// The last applied infinite-durability state. SetIsInfinite acts only when asked for the other
    /// value.
    /// </summary>
    bool _isSetToInfinite;

    public virtual void BaseInitialize(Int32 playerIndex, Boolean isKeyboardPlayer)
    {
        if (ColorShiftControl)
        {
            // playerIndex indexes ShipTrailColors directly, so it must be within that list.
            Color trailColor = ShipDataManager.Instance.ShipTrailColors[playerIndex];
            ColorShiftControl.SetColor(trailColor);
        }

        _isKeyboardPlayer = isKeyboardPlayer;

        ControllerObjects.GameObjectSetActive(isKeyboardPlayer == false);
        KeyboardObjects.GameObjectSetActive(isKeyboardPlayer == true);
    }

    public virtual void Selected()
    {
        OnSelected.Invoke();

        if (!_isKeyboardPlayer) OnSelectedController.Invoke();
    }

    public virtual void Deselected()
    {
        OnDeselected.Invoke();

        if (!_isKeyboardPlayer) OnDeselectedController.Invoke();
    }

    public virtual void OnPreviousComponent()
    {
        OnPreviousComponentSelected.Invoke();
    }

    public virtual void OnNextComponent()
    {
        OnNextComponentSelected.Invoke();
    }

    public void SetIsInfinite(Boolean isInfinite)
    {
        if (_isSetToInfinite != isInfinite)
        {
            _isSetToInfinite = isInfinite;

            DurabilityFilledImage.gameObject.SetActive(!isInfinite);
            ObjectsToActivateIfInfinite.GameObjectSetActive(isInfinite);
        }
    }

    public virtual void SetupDataBase(Sprite sprite, Boolean isAvailable, Boolean hasInfiniteDurability = false)
    {
        // Flips the flag to the opposite value first so that the next call always applies. With
        // hasInfiniteDurability false, the flag becomes true, and SetIsInfinite(false) sees a
        // change, shows the durability image and hides the infinite objects. For the same reason
        // DurabilityFilledImage must be assigned for every call.
        _isSetToInfinite = !hasInfiniteDurability;
        SetIsInfinite(hasInfiniteDurability);

        if (sprite == null)
        {
            SlotState newState = isAvailable ? SlotState.None : SlotState.NotAvailable;

            // Repeating the same empty state does nothing, so OnSlotStateChanged is not raised
            // again.
            if (newState != CurrentSlotState)
            {
                IconImage.sprite = null;

                ObjectsToActivateIfPresent.GameObjectSetActive(false);
                ObjectsToActivateIfNone.GameObjectSetActive(isAvailable);
                ObjectsToActivateIfNotAvailable.GameObjectSetActive(isAvailable == false);

                CurrentSlotState = newState;

                OnSlotStateChanged.Invoke((Int32)CurrentSlotState);
            }
        }
        else
        {
            SlotState newState = SlotState.Slotted;

            // The icon is assigned before the state check, so swapping one slotted part for
            // another still updates it.
            IconImage.sprite = sprite;

            if (newState != CurrentSlotState)
            {
                ObjectsToActivateIfPresent.GameObjectSetActive(true);
                ObjectsToActivateIfNone.GameObjectSetActive(false);
                ObjectsToActivateIfNotAvailable.GameObjectSetActive(false);

                CurrentSlotState = newState;

                OnSlotStateChanged.Invoke((Int32)CurrentSlotState);
            }
        }
    }
}
