/*
 * Keeps one player's weapon-part panel in step with that player's PlayerWeaponComponentManager,
 * using one definition slot UI and one pooled component slot UI for each slot marked visible.
 * Setup builds or reuses the slot UIs and records in FinalIndexToSlotUIIndex which component slot
 * each UI shows. It then applies the current data and selection and subscribes to the manager's
 * events. The listeners after it translate each event's slot index through that map and push data,
 * durability, selection or cycling to the matching UI. Unsetup removes those subscriptions and
 * clears the setup flag, so a later Setup runs again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class PlayerWeaponComponentUIManager : MonoBehaviour
{
    [Header("Edit-time")]
    public RectTransform WeaponPartsTransformParent;

    public GameObject WeaponComponentSlotUIPrefab;
    public GameObject WeaponDefinitionSlotUIPrefab;

    public List<GameObject> ControllerUIObjects = new List<GameObject>();

    [Header("Created and assigned at runtime")]
    public WeaponDefinitionSlotUI DefinitionSlotUI;
    public List<WeaponComponentSlotUI> ComponentSlotUIs = new List<WeaponComponentSlotUI>();

    /// <summary>
    /// Maps a slot's index in WeaponComponentSlots to its position in ComponentSlotUIs, and hidden
    /// slots get no entry. It is rebuilt on each Setup and stays null until the first Setup runs.
    /// </summary>
    Dictionary<Int32, Int32> FinalIndexToSlotUIIndex;

    #region Setup and Listener Management

    /// <summary>
    /// Setup sets this and Unsetup clears it, so a second Setup cannot add every listener a second
    /// time.
    /// </summary>
    bool _isSetup;

    public void Setup(PlayerInterface playerInterface)
    {
        if (_isSetup) return;

        _isSetup = true;

        PlayerWeaponComponentManager playerManager = playerInterface.PlayerWeaponComponentManager;
        _componentManager = playerManager;

        // Keyboard and controller players get different hints, so controller-only objects here and
        // in each slot UI are hidden for the keyboard player.
        bool isKeyboardPlayer = InputManager.KeyboardPlayerNumber == playerInterface.PlayerID;

        ControllerUIObjects.GameObjectSetActive(isKeyboardPlayer == false);

        // Definition Slot
        if (DefinitionSlotUI == null)
        {
            DefinitionSlotUI = GameObject.Instantiate(WeaponDefinitionSlotUIPrefab, WeaponPartsTransformParent).GetComponent<WeaponDefinitionSlotUI>();
            // Instantiate makes the new UI the last child, and moving it to childCount - 2 puts it
            // just before the child that was last. With children A, B, C the order becomes A, B,
            // slot, C.
            DefinitionSlotUI.transform.SetSiblingIndex(WeaponPartsTransformParent.childCount - 2);
            DefinitionSlotUI.transform.localScale = Vector3.one;
        }

        DefinitionSlotUI.Initialize(playerInterface.PlayerID, isKeyboardPlayer);
        Boolean hasAvailableDefinition = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.HasDefinitionAvailable();
        DefinitionSlotUI.SetupData(playerManager.WeaponDefinitionSlot.WeaponDefinitionInstance, hasAvailableDefinition);

        // -1 is the selection index of the definition slot, while component slots use their index
        // in WeaponComponentSlots.
        if (playerManager.SelectedSlotIndex == -1)
        {
            DefinitionSlotUI.Selected();
        }
        else
        {
            DefinitionSlotUI.Deselected();
        }

        // Make sure the lists match up
        FinalIndexToSlotUIIndex = new Dictionary<Int32, Int32>();

        // The visible count is needed first so that surplus pooled UIs can be trimmed before reuse
        // starts.
        Int32 numSlotsVisible = 0;

        for (Int32 iComponentSlot = 0; iComponentSlot < playerManager.WeaponComponentSlots.Count; iComponentSlot++)
        {
            if (playerManager.WeaponComponentSlots[iComponentSlot].IsVisibleInUI)
                numSlotsVisible++;
        }

        // Despawns surplus slot UIs from the end of ComponentSlotUIs and drops them from the
        // list.
        for (Int32 i = (ComponentSlotUIs.Count - 1); i >= numSlotsVisible; i--)
        {
            Utilities.Pool.Instance.Despawn(ComponentSlotUIs[i].transform, true);
            ComponentSlotUIs.RemoveAt(i);
		}

        // Counts the visible slots handled so far, which is also the position in ComponentSlotUIs
        // for the next visible slot.
        Int32 slotUIArrayIndex = 0;

		for (Int32 slotIndex = 0; slotIndex < playerManager.WeaponComponentSlots.Count; slotIndex++)
        {
            if (playerManager.WeaponComponentSlots[slotIndex].IsVisibleInUI)
            {
                WeaponComponentSlotUI nextSlotUIToUse = null;

                // If we don't have an allocated object, spawn one
                if(slotUIArrayIndex < ComponentSlotUIs.Count)
                {
                    nextSlotUIToUse = ComponentSlotUIs[slotUIArrayIndex];
                }
                else
                {
                    // The UI is spawned without a parent and then reparented, so its position and
                    // scale are reset in local space afterwards.
                    var go = Utilities.Pool.Instance.Spawn(WeaponComponentSlotUIPrefab.transform, Vector3.zero, Quaternion.identity, null).gameObject;
                    go.transform.SetParent(WeaponPartsTransformParent);
                    go.transform.localPosition = Vector3.zero;
                    // Uses the same placement as the definition slot, so each new slot UI lands
                    // before the parent's last child and after earlier slots.
                    go.transform.SetSiblingIndex(WeaponPartsTransformParent.childCount - 2);
                    go.transform.localScale = Vector3.one;
                    go.name = "Slot " + ComponentSlotUIs.Count + " - Final Slot " + slotIndex;

                    nextSlotUIToUse = go.GetComponent<WeaponComponentSlotUI>();
                    ComponentSlotUIs.Add(nextSlotUIToUse);
                }

                slotUIArrayIndex++;

                // slotUIArrayIndex was already incremented, so minus one is the position just
                // used. Visible slots 0 and 2 give the entries 0→0 and 2→1.
                FinalIndexToSlotUIIndex.Add(slotIndex, slotUIArrayIndex - 1);

                // The label is the position plus two because the definition slot shows 1, so the
                // first visible component shows 2 and the second shows 3.
                nextSlotUIToUse.Initialize(playerInterface.PlayerID, slotUIArrayIndex + 1, isKeyboardPlayer);

                // We can't do this with the current observer pattern again...
                // we quering a central authority instead of communicating that the list of availability has changed.
                Boolean hasAvailableComponents = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.HasComponentsAvailableForSlot(_componentManager.WeaponComponentSlots[slotIndex]);
                nextSlotUIToUse.SetupData(playerManager.WeaponComponentSlots[slotIndex].WeaponComponentInstance, hasAvailableComponents);

                if (playerManager.SelectedSlotIndex == slotIndex)
                {
                    nextSlotUIToUse.Selected();
                }
                else
                {
                    nextSlotUIToUse.Deselected();
                }
            }
        }

        // Listeners are added only after the map and UI list are complete, and the _isSetup guard
        // keeps a second Setup from adding them twice.
        playerManager.OnWeaponDefinitionAdded.AddListener(OnWeaponDefinitionAddedListener);
        playerManager.OnWeaponDefinitionReplaced.AddListener(OnWeaponDefinitionReplacedListener);
        playerManager.OnWeaponDefinitionRemoved.AddListener(OnWeaponDefinitionRemovedListener);

        playerManager.OnWeaponComponentAdded.AddListener(OnWeaponComponentAddedListener);
        playerManager.OnWeaponComponentReplaced.AddListener(OnWeaponComponentReplacedListener);
        playerManager.OnWeaponComponentRemoved.AddListener(OnWeaponComponentRemovedListener);

        playerManager.OnSelectedSlotIndexChanged.AddListener(OnSelectedSlotChangedListener);
        playerManager.OnPreviousWeaponPart.AddListener(OnPreviousWeaponPartListener);
        playerManager.OnNextWeaponPart.AddListener(OnNextWeaponPartListener);

        playerManager.OnEmptySlotPartContentAvailableChanged.AddListener(OnEmptySlotPartContentAvailableChangedListener);

        playerManager.OnWeaponComponentDurabilityChanged.AddListener(OnComponentDurabilityChangedListener);
        playerManager.OnWeaponDefinitionDurabilityChanged.AddListener(OnDefinitionDurabilityChangedListener);
    }

    void OnDefinitionDurabilityChangedListener(Int32 arg1, Int32 arg2)
    {
        DefinitionSlotUI.RefreshDurability();
    }

    void OnComponentDurabilityChangedListener(Int32 arg1, Int32 arg2, Int32 arg3)
    {
        // arg1 is used as the component slot index, and durability changes on hidden slots are
        // ignored.
        if (FinalIndexToSlotUIIndex.ContainsKey(arg1)) ComponentSlotUIs[FinalIndexToSlotUIIndex[arg1]].RefreshDurability();
    }


    // things are wired this way because if the UI gets turned off and brought back on after the weapon change
    // the initialize won't be called again

    void OnWeaponDefinitionAddedListener(WeaponDefinitionInstance component)
    {
        // Passes true for availability, but SetupDataBase uses that flag only when the
        // definition's icon sprite is null.
        DefinitionSlotUI.SetupData(component, true);
    }

    void OnWeaponDefinitionReplacedListener(WeaponDefinition oldComponent, WeaponDefinitionInstance newComponent)
    {
        DefinitionSlotUI.SetupData(newComponent, true);
    }

    void OnWeaponDefinitionRemovedListener(WeaponDefinition component)
    {
        // With the slot now empty, the shared manager is asked whether any definition could fill
        // it, and the answer picks between the None and NotAvailable looks.
        Boolean hasAvailableDefinitions = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.HasDefinitionAvailable();
        DefinitionSlotUI.SetupData(null, hasAvailableDefinitions);
    }

    void OnWeaponComponentAddedListener(Int32 slotIndex, WeaponComponentInstance component)
    {
        // Slots hidden from the UI have no map entry and are skipped.
        if(FinalIndexToSlotUIIndex.ContainsKey(slotIndex)) ComponentSlotUIs[FinalIndexToSlotUIIndex[slotIndex]].SetupData(component, true);
    }

    void OnWeaponComponentReplacedListener(Int32 slotIndex, WeaponComponent oldComponent, WeaponComponentInstance newComponent)
    {
        if(FinalIndexToSlotUIIndex.ContainsKey(slotIndex)) ComponentSlotUIs[FinalIndexToSlotUIIndex[slotIndex]].SetupData(newComponent, true);
    }

    void OnWeaponComponentRemovedListener(Int32 slotIndex, WeaponComponent oldComponent)
    {
        if (FinalIndexToSlotUIIndex.ContainsKey(slotIndex))
        {
            // Reads the slot through the manager stored in Setup to ask whether anything could
            // fill it now that it is empty.
            WeaponComponentSlot slot = _componentManager.WeaponComponentSlots[slotIndex];
            var hasComponentAvailableForSlot = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.HasComponentsAvailableForSlot(slot);
            ComponentSlotUIs[FinalIndexToSlotUIIndex[slotIndex]].SetupData(null, hasComponentAvailableForSlot);
        }
    }
  
    /// <summary>
    /// In selection indices, -2 means nothing is highlighted, -1 means the definition slot, and 0
    /// or more is a component slot index. Component indices are looked up directly here, so any
    /// non-negative old or new index must belong to a visible slot or the lookup throws
    /// KeyNotFoundException.
    /// </summary>
    void OnSelectedSlotChangedListener(Int32 oldIndex, Int32 newIndex)
    {
        if (newIndex == -2)
        {
            // Hide selection index

            if (oldIndex == -1) DefinitionSlotUI.Deselected();
            else ComponentSlotUIs[FinalIndexToSlotUIIndex[oldIndex]].Deselected();
        }
        else if (oldIndex == -2)
        {
            // The selection reappears after being hidden, so only the new slot needs highlighting.
            if (newIndex == -1) DefinitionSlotUI.Selected();
            else ComponentSlotUIs[FinalIndexToSlotUIIndex[newIndex]].Selected();
        }
        else
        { 
            // Neither index is -2 here, so the new slot is highlighted and the old one is cleared.
            if (newIndex == -1)
            {
                // We're at the weapon definition
                DefinitionSlotUI.Selected();
                ComponentSlotUIs[FinalIndexToSlotUIIndex[oldIndex]].Deselected();
            }
            else
            {
                // We're somewhere within the list of components
                ComponentSlotUIs[FinalIndexToSlotUIIndex[newIndex]].Selected();

                if (oldIndex == -1) DefinitionSlotUI.Deselected();
                else ComponentSlotUIs[FinalIndexToSlotUIIndex[oldIndex]].Deselected();
            }    
        }
    }

    /// <summary>
    /// Forwards a cycle-back request to the slot being browsed. -1 routes to the definition slot,
    /// and any other index must be mapped because it is looked up directly.
    /// </summary>
    void OnPreviousWeaponPartListener(Int32 slotIndex)
    {
        if (slotIndex == -1) DefinitionSlotUI.OnPreviousComponent();
        else ComponentSlotUIs[FinalIndexToSlotUIIndex[slotIndex]].OnPreviousComponent();
    }

    void OnNextWeaponPartListener(Int32 slotIndex)
    {
        if (slotIndex == -1) DefinitionSlotUI.OnNextComponent();
        else ComponentSlotUIs[FinalIndexToSlotUIIndex[slotIndex]].OnNextComponent();
    }

    /// <summary>
    /// Passes null data, so the slot UI shows its empty state and isAvailable picks between the
    /// None and NotAvailable looks.
    /// </summary>
    void OnEmptySlotPartContentAvailableChangedListener(Int32 slotIndex, Boolean isAvailable)
    {
        if (slotIndex == -1) DefinitionSlotUI.SetupData(null, isAvailable);
        else if(FinalIndexToSlotUIIndex.ContainsKey(slotIndex)) ComponentSlotUIs[FinalIndexToSlotUIIndex[slotIndex]].SetupData(null, isAvailable);
    }

    /// <summary>
    /// Stored by Setup for the listeners that need slot data the event does not carry.
    /// </summary>
    private PlayerWeaponComponentManager _componentManager;

    /// <summary>
    /// Removes the listeners Setup added, so the interface passed here must give the same manager.
    /// Slot UIs stay spawned and are reused by the next Setup.
    /// </summary>
    public void Unsetup(PlayerInterface playerInterface)
    {
        _isSetup = false;

        PlayerWeaponComponentManager playerManager = playerInterface.PlayerWeaponComponentManager;

        playerManager.OnWeaponDefinitionAdded.RemoveListener(OnWeaponDefinitionAddedListener);
        playerManager.OnWeaponDefinitionRemoved.RemoveListener(OnWeaponDefinitionRemovedListener);
        playerManager.OnWeaponDefinitionReplaced.RemoveListener(OnWeaponDefinitionReplacedListener);

        playerManager.OnWeaponComponentAdded.RemoveListener(OnWeaponComponentAddedListener);
        playerManager.OnWeaponComponentRemoved.RemoveListener(OnWeaponComponentRemovedListener);
        playerManager.OnWeaponComponentReplaced.RemoveListener(OnWeaponComponentReplacedListener);

        playerManager.OnSelectedSlotIndexChanged.RemoveListener(OnSelectedSlotChangedListener);
        playerManager.OnPreviousWeaponPart.RemoveListener(OnPreviousWeaponPartListener);
        playerManager.OnNextWeaponPart.RemoveListener(OnNextWeaponPartListener);

        playerManager.OnEmptySlotPartContentAvailableChanged.RemoveListener(OnEmptySlotPartContentAvailableChangedListener);

        playerManager.OnWeaponComponentDurabilityChanged.RemoveListener(OnComponentDurabilityChangedListener);
        playerManager.OnWeaponDefinitionDurabilityChanged.RemoveListener(OnDefinitionDurabilityChangedListener);
    }

    #endregion
}
