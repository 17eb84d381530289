/*
 * Tracks interactable objects inside this object's 2D trigger, keeps the nearest active one as the
 * focus, and forwards interaction calls to every IInteractable component on it. Trigger enter and
 * exit add or remove transforms from the in-range list and re-run focus selection, and FixedUpdate
 * re-runs it each physics step so the focus follows moving objects. The focused transform is
 * shared by UpdateFocus, Interact and DiscardFocus. Cache must run before any callback fires,
 * because each IInteractable call passes the cached player interface.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerInteractionController : MonoBehaviour, IInterfaceInitializable
{
    /// <summary>
    /// The transform whose IInteractable components receive the focus, interact and lose-focus
    /// calls; null when nothing is focused.
    /// </summary>
    private Transform _focusedItem;

    public bool HasFocus
    {
        get { return _focusedItem != null; }
    }

    private PlayerInterface _playerInterface;

    /// <summary>
    /// Transforms that entered the trigger and carry at least one IInteractable. Entries are added
    /// without a contains check, and List.Remove on exit takes out one occurrence.
    /// </summary>
    List<Transform> _itemsInRange = new List<Transform>();

    public void Cache(TargetInterface ownerInterface)
    {
        // The `as` cast gives null if the owner is not a PlayerInterface, and that value is what
        // every IInteractable callback receives.
        _playerInterface = ownerInterface as PlayerInterface;
    }

    public void OnSetup()
    {
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
        // Stopping sends lose-focus to the current target and empties the range list, so nothing
        // stays focused while stopped.
        DiscardFocus();
    }

    public void OnReset()
    {
    }


    void UpdateFocus()
    {
        Transform newFocus = null;

        if (_itemsInRange.Count > 0)
        {
            newFocus = null;
            // -1 means "no candidate yet"; squared distances are never negative, so the first
            // active item always wins. Items at squared distances 9 and 4 end with the one at 4
            // focused.
            float distance = -1;
            // Runs backwards so that RemoveAt on a dropped entry does not shift the indices still
            // to be visited.
            for (int i = _itemsInRange.Count - 1; i >= 0; i--)
            {
                // Unity's overloaded == reports destroyed objects as null, so objects destroyed
                // while in range are dropped here.
                if (_itemsInRange[i] == null)
                {
                    Debug.LogWarning("PlayerInteractionController lost target - removing from list");
                    _itemsInRange.RemoveAt(i);
                    continue;
                }

                if (_itemsInRange[i].gameObject.activeInHierarchy)
                {
                    // Squared magnitude skips the square root and orders items the same way as
                    // real distance.
                    float d = (_itemsInRange[i].position - transform.position).sqrMagnitude;
                    // On a tie the strict > keeps the first one found, which is the higher index
                    // because the loop runs backwards.
                    if (distance < 0 || distance > d)
                    {
                        distance = d;
                        newFocus = _itemsInRange[i];
                    }
                }
                else
                {
                    // Inactive objects leave the list entirely and are only considered again after
                    // they re-enter the trigger.
                    _itemsInRange.RemoveAt(i);
                }
            }
        }

        if (newFocus != null)
        {
            // Callbacks fire only when the nearest item changes; the old target gets OnLoseFocus
            // before the new one gets OnFocused.
            if (_focusedItem != newFocus)
            {
                if (_focusedItem != null)
                {
                    IInteractable[] allOld = _focusedItem.GetComponents<IInteractable>();
                    for (int i = 0; i < allOld.Length; i++)
                    {
                        allOld[i].OnLoseFocus(_playerInterface);
                    }
                }

                _focusedItem = newFocus;
                IInteractable[] items = _focusedItem.GetComponents<IInteractable>();
                for (int i = 0; i < items.Length; i++)
                {
                    items[i].OnFocused(_playerInterface);
                }
            }
        }
        else
        {
            // Focus is cleared here without an OnLoseFocus call; on the trigger-exit path,
            // OnTriggerExit2D has already sent it.
            if (_focusedItem != null)
            {
                _focusedItem = null;
            }
        }
    }

    void FixedUpdate()
    {
        UpdateFocus();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Colliders without an IInteractable are ignored and never enter the list.
        IInteractable comp = collision.GetComponent<IInteractable>();
        if (comp != null)
        {
            _itemsInRange.Add(collision.transform);
            UpdateFocus();
        }
    }

    public void Interact()
    {
        if (_focusedItem != null)
        {
            IInteractable[] items = _focusedItem.GetComponents<IInteractable>();
            for (int i = 0; i < items.Length; i++)
            {
                items[i].OnInteract(_playerInterface);
            }

            // Rechecked after the callbacks, because they run outside code that can change the
            // focus or deactivate the object.
            if (_focusedItem == null)
            {
                Debug.LogError("Exception - focused item is null");
            }
            else if (!_focusedItem.gameObject.activeInHierarchy)
            {
                // A target that deactivated itself during interaction is removed now rather than
                // on the next UpdateFocus pass.
                _itemsInRange.Remove(_focusedItem);
                _focusedItem = null;
            }
        }
    }

    /// <summary>
    /// Meant for held input. It forwards OnInteractContinuous each time it is called and does not
    /// re-check the target afterwards.
    /// </summary>
    public void InteractContinuous()
    {
        if (_focusedItem != null)
        {
            IInteractable[] items = _focusedItem.GetComponents<IInteractable>();
            for (int i = 0; i < items.Length; i++)
            {
                items[i].OnInteractContinuous(_playerInterface);
            }
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        // Lose-focus goes to every IInteractable on the exiting collider, whether or not it was
        // the focused one.
        IInteractable[] items = collision.GetComponents<IInteractable>();
        for (int i = 0; i < items.Length; i++)
        {
            items[i].OnLoseFocus(_playerInterface);
        }

        // A collider with no interactables was never added, so there is nothing to remove.
        if (items.Length > 0)
        {
            _itemsInRange.Remove(collision.transform);
            UpdateFocus();
        }
    }

    void OnDestroy()
    {
        DiscardFocus();
    }

    /// <summary>
    /// Does nothing when there is no focus, which also leaves the range list untouched; otherwise
    /// it notifies, clears the focus and empties the list.
    /// </summary>
    private void DiscardFocus()
    {
        if (HasFocus)
        {
            IInteractable[] items = _focusedItem.GetComponents<IInteractable>();
            for (int i = 0; i < items.Length; i++)
            {
                items[i].OnLoseFocus(_playerInterface);
            }
            _focusedItem = null;
            _itemsInRange.Clear();
        }
    }
}
