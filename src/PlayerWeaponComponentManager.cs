/*
 * Manages one player's equipped weapon parts: a single definition slot and a list of component
 * slots, each holding an instance borrowed from the pool kept by
 * SharedPlayerWeaponComponentManager. Equip claims a pool instance (a new one, or a free one from
 * a given pool entry), releases whatever the slot held, rebinds the slot and its durability
 * listener, then raises local added or replaced events and the pool's equipped event.
 * SelectedSlotIndex steers NextWeaponPart and PreviousWeaponPart, which cycle a slot through pool
 * entries that have unowned instances of an allowed type. Cache must run first, since _myID reads
 * the cached player interface, and PrepareSelectableSlots must run before
 * SelectSlotAtIndexZeroBased.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerWeaponComponentManager : MonoBehaviour, IInterfaceInitializable
{
    /// <summary>
    /// Selection encoding: -2 means no slot selected, -1 the definition slot, and 0 or more an
    /// index into WeaponComponentSlots.
    /// </summary>
    private const int SelectedSlotIndexUnselectedValue = -2;
    private const int SelectedSlotIndexWeaponDefinitionValue = -1;
    /// <summary>
    /// As a sharedIndex, -1 tells Equip to add a new pool instance; as an owner ID passed to the
    /// pool it releases an instance; as the slot argument of the pool's equipped event it stands
    /// for the definition slot.
    /// </summary>
    private const int DefaultSharedListIndex = -1;
    private const int ForcedSlotIndexNone = -1;
    /// <summary>
    /// Durability delta that ReportShotFired applies per shot.
    /// </summary>
    private const int SingleShotDurabilityChange = -1;

    private PlayerInterface _playerInterface;
    public WeaponDefinitionSlot WeaponDefinitionSlot;
    /// <summary>
    /// Set by PrepareSelectableSlots to the number of UI positions: the definition slot plus each
    /// component slot with IsVisibleInUI.
    /// </summary>
    public int SelectableSlotCount;
    [Header("VFX Feedback")]
    public Transform SharedComponentBreakEffectPrefab;

    /// <summary>
    /// Reads the cached player interface, so it throws before Cache has run.
    /// </summary>
    int _myID
    {
        get
        {
            return _playerInterface.PlayerID;
        }
    }

    public SafeEvent<WeaponDefinitionInstance> OnWeaponDefinitionAdded = new SafeEvent<WeaponDefinitionInstance>();
    public SafeEvent<WeaponDefinition> OnWeaponDefinitionRemoved = new SafeEvent<WeaponDefinition>();
    public SafeEvent<WeaponDefinition, WeaponDefinitionInstance> OnWeaponDefinitionReplaced = new SafeEvent<WeaponDefinition, WeaponDefinitionInstance>();

    /// <summary>
    /// These slots should ONLY BE ACCESSED VIA THIS MANAGER (unless READ ONLY)
    /// </summary>
    public List<WeaponComponentSlot> WeaponComponentSlots = new List<WeaponComponentSlot>();

    /// <summary>
    /// Component events carry the index into WeaponComponentSlots as their first argument.
    /// </summary>
    public SafeEvent<int, WeaponComponentInstance> OnWeaponComponentAdded = new SafeEvent<int, WeaponComponentInstance>();
    public SafeEvent<int, WeaponComponent> OnWeaponComponentRemoved = new SafeEvent<int, WeaponComponent>();
    public SafeEvent<int, WeaponComponent, WeaponComponentInstance> OnWeaponComponentReplaced = new SafeEvent<int, WeaponComponent, WeaponComponentInstance>();

    /// <summary>
    /// Durability events are (old, new) for the definition and (slot index, old, new) for a
    /// component, and fire only for instances held in this player's slots.
    /// </summary>
    public SafeEvent<int, int> OnWeaponDefinitionDurabilityChanged = new SafeEvent<int, int>();
    public SafeEvent<int, int, int> OnWeaponComponentDurabilityChanged = new SafeEvent<int, int, int>();

    /// <summary>
    /// First argument is -1 for the definition slot or a component slot index; the second says
    /// whether the pool has a fitting free part for that empty slot.
    /// </summary>
    public SafeEvent<int, bool> OnEmptySlotPartContentAvailableChanged = new SafeEvent<int, bool>();

    /// <summary>
    /// Starts at -2, nothing selected.
    /// </summary>
    [Header("Note: Index is -1 based")]
    public int SelectedSlotIndex = SelectedSlotIndexUnselectedValue;

    /// <summary>
    /// Maps a UI position to a SelectedSlotIndex value: position 0 is always -1 (the definition
    /// slot), and visible component slots take positions 1, 2, ... in list order. With slots
    /// [visible, hidden, visible] the map is {0:-1, 1:0, 2:2}.
    /// </summary>
    Dictionary<int, int> OuterIndexToFinalIndex = new Dictionary<int, int>();
    public SafeEvent<int, int> OnSelectedSlotIndexChanged = new SafeEvent<int, int>();
    /// <summary>
    /// The cycling events carry the slot index that was cycled, with -1 for the definition slot.
    /// </summary>
    public SafeEvent<int> OnPreviousWeaponPart = new SafeEvent<int>();
    public SafeEvent<int> OnNextWeaponPart = new SafeEvent<int>();
    public SafeEvent<int> OnWeaponPartNotChanged = new SafeEvent<int>();
    public SafeEvent<WeaponComponent> OnWeaponComponentBreak = new SafeEvent<WeaponComponent>();

    private Transform _myTransform;
    /// <summary>
    /// Set on application quit so OnDestroy skips the pool singleton during shutdown.
    /// </summary>
    private bool _isApplicationQuit;

    /// <summary>
    /// ownerInterface must be a PlayerInterface; otherwise the cast yields null and the next line
    /// throws. The pool-wide break listener added here is removed in OnDestroy, and the death
    /// listener decides how parts go back to the pool.
    /// </summary>
    public void Cache(TargetInterface ownerInterface)
    {
        _myTransform = transform;
        _playerInterface = ownerInterface as PlayerInterface;
        _playerInterface.OnPlayerDie.AddListener(OnPlayerDiedListener);

        PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.OnAnyPlayerWeaponComponentBreak.AddListener(OnAnyPlayerWeaponComponentBreak);
        OnWeaponComponentBreak.AddListener(OnWeaponComponentBreakListener);
    }

    /// <summary>
    /// Plays the break effect for one of this player's components: spawns the prefab from the pool
    /// as a child of this object, hands the broken component's icon to every particle override and
    /// sprite image under it, and tints every color shift with this player's trail color. Does
    /// nothing when no prefab is assigned.
    /// </summary>
    private void OnWeaponComponentBreakListener(WeaponComponent component)
    {
        if (SharedComponentBreakEffectPrefab)
        {
            Transform newVFX = Utilities.Pool.Instance.Spawn(SharedComponentBreakEffectPrefab, _myTransform.position, Quaternion.identity, _myTransform);
            ParticleSystemMaterialOverride[] particlesArr = newVFX.GetComponentsInChildren<ParticleSystemMaterialOverride>();
            for (int i = 0; i < particlesArr.Length; i++)
            {
                particlesArr[i].SetTexture(component.DisplayIconSprite.texture);
            }

            CustomChangeSpriteImage[] spriteArr = newVFX.GetComponentsInChildren<CustomChangeSpriteImage>();
            for (int i = 0; i < spriteArr.Length; i++)
            {
                spriteArr[i].SetSprite(component.DisplayIconSprite);
            }

            ColorShiftControl[] shiftsArr = newVFX.GetComponentsInChildren<ColorShiftControl>();
            for (int i = 0; i < shiftsArr.Length; i++)
            {
                // ShipTrailColors is indexed by player ID, so it needs an entry for each ID in
                // play.
                shiftsArr[i].SetColor(ShipDataManager.Instance.ShipTrailColors[_playerInterface.PlayerID]);
            }
        }
    }

    /// <summary>
    /// The pool raises this for every player's breaks; only a component slot whose OwnershipData
    /// equals the broken instance's data raises OnWeaponComponentBreak, so breaks of other players'
    /// parts are ignored. The first match wins and the definition slot is not checked.
    /// </summary>
    void OnAnyPlayerWeaponComponentBreak(PlayerOwnershipData data)
    {
        bool foundIndex = false;
        int index = -1;
        for (int i = 0; i < WeaponComponentSlots.Count; i++)
        {
            if (WeaponComponentSlots[i].OwnershipData == data)
            {
                index = i;
                foundIndex = true;
                break;
            }
        }

        if (foundIndex)
        {
            OnWeaponComponentBreak.Invoke(WeaponComponentSlots[index].WeaponComponentReference);
        }
    }

    /// <summary>
    /// Lifecycle hooks of IInterfaceInitializable; setup here happens in Cache and the Initialize
    /// methods instead.
    /// </summary>
    public void OnReset()
    {
    }

    public void OnSetup()
    {
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
    }

    private void OnApplicationQuit()
    {
        _isApplicationQuit = true;
    }

    /// <summary>
    /// During application quit the pool singleton may be destroyed first, so the break listener is
    /// removed only on ordinary destruction.
    /// </summary>
    void OnDestroy()
    {
        if (!_isApplicationQuit)
        {
            PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.OnAnyPlayerWeaponComponentBreak.RemoveListener(OnAnyPlayerWeaponComponentBreak);
        }
    }

    /// <summary>
    /// Builds the slot map, selects UI position 0 (the definition slot) and equips the default part
    /// as a new pool instance, firing the added events. With useArmory the returned instance is
    /// then marked IsFree in its pool entry.
    /// </summary>
    public void InitializeFromData(PlayerEntityData data, bool useArmory)
    {
        PrepareSelectableSlots();
        SelectSlotAtIndexZeroBased(0);
        PlayerOwnershipData defaultInstanceData = Equip(true, data.DefaultWeaponDefinitionID, DefaultSharedListIndex);

        // The returned pair locates the instance: the pool entry index and the instance index
        // inside that entry.
        int sharedListIndex = defaultInstanceData.SharedListIndex;
        int componentIndex = defaultInstanceData.ComponentOwnershipDataIndex;

        if (useArmory)
        {
            // The list to mark in is chosen by what the ID resolves to: the definition list for a
            // WeaponDefinition, otherwise the component list.
            if (WeaponComponentManager.Instance.GetByID(data.DefaultWeaponDefinitionID) is WeaponDefinition)
            {
                PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetDefinitionAtIndex(sharedListIndex).OwnershipData[componentIndex].IsFree = true;
            }
            else
            {
                PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetComponentAtIndex(sharedListIndex).OwnershipData[componentIndex].IsFree = true;
            }
        }
    }

    /// <summary>
    /// Prepares selection without equipping anything; parts can then be equipped through Equip with
    /// a saved sharedIndex, which reuses a free instance of that pool entry.
    /// </summary>
    public void InitializePrepareForLoad()
    {
        PrepareSelectableSlots();
        SelectSlotAtIndexZeroBased(0);
    }

    /// <summary>
    /// Rebuilds the UI-position map from scratch, so rerunning it picks up changed slot visibility;
    /// hidden slots get no position but are still initialized below.
    /// </summary>
    void PrepareSelectableSlots()
    {
        OuterIndexToFinalIndex = new Dictionary<int, int>();
        OuterIndexToFinalIndex.Add(0, SelectedSlotIndexWeaponDefinitionValue);

        int currentSelectableIndex = 0;

        for (int i = 0; i < WeaponComponentSlots.Count; i++)
        {
            if (WeaponComponentSlots[i].IsVisibleInUI)
            {
                currentSelectableIndex++;
                OuterIndexToFinalIndex.Add(currentSelectableIndex, i);
            }
        }

        // One key for the definition slot plus one per visible component slot.
        SelectableSlotCount = OuterIndexToFinalIndex.Keys.Count;

        WeaponDefinitionSlot.Initialize();
        for (int i = 0; i < WeaponComponentSlots.Count; i++)
        {
            WeaponComponentSlots[i].Initialize();
        }
    }

    /// <summary>
    /// Puts a part into a slot and returns its pool location. sharedIndex -1 adds a new pool
    /// instance of the part found by weaponPartID; any other value reuses the first free instance
    /// of that pool entry, falling back to a new instance with an error log when none is free. For
    /// components, forcedSlotIndex above -1 picks the slot directly, otherwise
    /// FindSuitableWeaponComponentSlot does. The new instance is claimed before the previous part
    /// is released to owner -1, then the slot gets a fresh instance view and durability listener.
    /// </summary>
    public PlayerOwnershipData Equip(bool isWeaponDefinition, string weaponPartID, int sharedIndex = DefaultSharedListIndex, int forcedSlotIndex = -1)
    {
        SharedPlayerWeaponComponentManager shared = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager;

        PlayerOwnershipData ownershipData = null;

        if (isWeaponDefinition)
        {
            WeaponDefinition toEquip = null;

            // If not a load use construction zero
            if (sharedIndex == DefaultSharedListIndex)
            {
                toEquip = WeaponComponentManager.Instance.GetDefinitionByID(weaponPartID);
                ownershipData = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.AddWeaponDefinition(toEquip, _myID);
            }
            else // If a load use the load id
            {
                // On this path toEquip comes from the pool entry, so weaponPartID is not used.
                SharedWeaponDefinitionSlot loadSlot = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetDefinitionAtIndex(sharedIndex);
                toEquip = loadSlot.DefinitionReference;

                int availableSlotIndex = loadSlot.GetFirstFreeOwnershipDataIndex();

                if (availableSlotIndex < 0)
                {
                    Debug.LogError("Player save doesn't have enough free components to be loaded!");
                    ownershipData = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.AddWeaponDefinition(toEquip, _myID);
                }
                else
                {
                    ownershipData = new PlayerOwnershipData(sharedIndex, loadSlot.GetFirstFreeOwnershipDataIndex());
                    PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.SetWeaponDefinitionOwner(ownershipData, _myID);
                }
            }

            // A previous definition is unsubscribed and released to the pool with owner -1 before
            // the slot is overwritten, so its durability changes stop reaching this player.
            WeaponDefinition replacedDefinition = WeaponDefinitionSlot.WeaponDefinitionReference;
            if (replacedDefinition != null)
            {
                // Unsubscribe
                shared.UnsubscribeOnDurabilityChanged(WeaponDefinitionSlot.OwnershipData, OnDefinitionDurabilityChangedListener);
                shared.SetWeaponDefinitionOwner(WeaponDefinitionSlot.OwnershipData, DefaultSharedListIndex);
            }
            // Preserve list index at slot
            WeaponDefinitionSlot.SetReference(ownershipData, new WeaponDefinitionInstance(ownershipData));
            shared.SubscribeOnDefinitionDurabilityChanged(ownershipData, OnDefinitionDurabilityChangedListener);

            // Both branches raise the pool's equipped event with slot -1, marking the definition
            // slot; locally an empty slot raises added and a filled one replaced.
            if (replacedDefinition == null)
            {
                OnWeaponDefinitionAdded.Invoke(WeaponDefinitionSlot.WeaponDefinitionInstance);
                PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.OnPlayerEquippedWeaponPart.Invoke(_playerInterface.PlayerID, DefaultSharedListIndex);
            }
            else
            {
                OnWeaponDefinitionReplaced.Invoke(replacedDefinition, WeaponDefinitionSlot.WeaponDefinitionInstance);
                PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.OnPlayerEquippedWeaponPart.Invoke(_playerInterface.PlayerID, DefaultSharedListIndex);
            }
        }
        else
        {
            // Looked up by ID on both paths, since its type decides the slot when none is forced.
            WeaponComponent equippedComponent = WeaponComponentManager.Instance.GetComponentByID(weaponPartID);

            int indexForNew = DefaultSharedListIndex;
            WeaponComponentSlot slot = null;

            if (forcedSlotIndex > ForcedSlotIndexNone)
            {
                // A forced index is not range-checked; it must be a valid WeaponComponentSlots
                // index.
                slot = WeaponComponentSlots[forcedSlotIndex];
                indexForNew = forcedSlotIndex;
            }
            else
            {
                // With no slot allowing the component's type this returns null and the next line
                // throws, so a matching slot must exist.
                slot = FindSuitableWeaponComponentSlot(equippedComponent);
                indexForNew = WeaponComponentSlots.IndexOf(slot);

                Debug.Log(weaponPartID + " " + slot.AllowedTypes[0]);
            }

            if (sharedIndex == DefaultSharedListIndex)
            {
                // indexForNew tells the pool which of this player's component slots holds the
                // instance.
                ownershipData = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.AddWeaponComponent(equippedComponent, _myID, indexForNew);
            }
            else
            {
                SharedWeaponComponentSlot loadSharedSlot = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetComponentAtIndex(sharedIndex);
                // If the pool entry has no free instance, a new instance is added, as on the
                // definition path.
                int availableComponentIndex = loadSharedSlot.GetFirstFreeOwnershipDataIndex();
                if (availableComponentIndex < 0)
                {
                    Debug.LogError("Player save doesn't have enough free components to be loaded!");
                    ownershipData = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.AddWeaponComponent(equippedComponent, _myID, indexForNew);
                }
                else
                {
                    ownershipData = new PlayerOwnershipData(sharedIndex, availableComponentIndex);
                    PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.SetWeaponComponentOwner(ownershipData, _myID, indexForNew);
                }
            }

            // Same release-then-rebind order as the definition path, using the component listener.
            WeaponComponent replacedComponent = slot.WeaponComponentReference;
            if (replacedComponent != null)
            {
                // Unsubscribe
                shared.UnsubscribeOnDurabilityChanged(slot.OwnershipData, OnComponentDurabilityChangedListener);
                shared.SetWeaponComponentOwner(slot.OwnershipData, DefaultSharedListIndex);
            }

            slot.SetReference(ownershipData, new WeaponComponentInstance(ownershipData));
            shared.SubscribeOnComponentDurabilityChanged(ownershipData, OnComponentDurabilityChangedListener);

            // Events carry indexForNew so listeners know which component slot changed.
            if (replacedComponent == null)
            {
                OnWeaponComponentAdded.Invoke(indexForNew, slot.WeaponComponentInstance);
                PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.OnPlayerEquippedWeaponPart.Invoke(_playerInterface.PlayerID, indexForNew);
            }
            else
            {
                OnWeaponComponentReplaced.Invoke(indexForNew, replacedComponent, slot.WeaponComponentInstance);
                PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.OnPlayerEquippedWeaponPart.Invoke(_playerInterface.PlayerID, indexForNew);
            }
        }

        return ownershipData;
    }

    /// <summary>
    /// Forwards only changes to this slot's own instance: Contains confirms that instance belongs
    /// to sharedSlot, and the indexed comparison confirms the changed instance at position instance
    /// is exactly it, so changes to other instances of the same entry are dropped.
    /// </summary>
    void OnDefinitionDurabilityChangedListener(SharedWeaponDefinitionSlot sharedSlot, int instance, int oldValue, int newValue)
    {
        if (sharedSlot.OwnershipData.Contains(WeaponDefinitionSlot.WeaponDefinitionInstance.OwnershipData) &&
            sharedSlot.OwnershipData[instance] == WeaponDefinitionSlot.WeaponDefinitionInstance.OwnershipData)
        {
            OnWeaponDefinitionDurabilityChanged.Invoke(oldValue, newValue);
        }
    }

    /// <summary>
    /// Finds the component slot whose instance changed, skipping empty slots. When nothing matches,
    /// the loop leaves index equal to WeaponComponentSlots.Count and no event is raised; with 3
    /// slots and no match index ends at 3.
    /// </summary>
    void OnComponentDurabilityChangedListener(SharedWeaponComponentSlot sharedSlot, int instance, int oldValue, int newValue)
    {
        int index;
        for (index = 0; index < WeaponComponentSlots.Count; index++)
        {
            WeaponComponentInstance myInstance = WeaponComponentSlots[index].WeaponComponentInstance;
            if (myInstance != null)
            {
                if (sharedSlot.OwnershipData.Contains(myInstance.OwnershipData) &&
                    sharedSlot.OwnershipData[instance] == myInstance.OwnershipData)
                {
                    break;
                }
            }
        }

        if (index < WeaponComponentSlots.Count)
        {
            OnWeaponComponentDurabilityChanged.Invoke(index, oldValue, newValue);
        }
    }

    /// <summary>
    /// Among slots whose AllowedTypes include the component's type, returns the one with the lowest
    /// Timestamp; on a tie the strict comparison keeps the earlier slot in the list. Returns null
    /// when no slot allows the type.
    /// </summary>
    public WeaponComponentSlot FindSuitableWeaponComponentSlot(WeaponComponent wc)
    {
        WeaponComponentSlot suitable = null;
        for (int i = 0; i < WeaponComponentSlots.Count; i++)
        {
            WeaponComponentSlot currSlot = WeaponComponentSlots[i];

            if (currSlot.AllowedTypes.Contains(wc.Type))
            {
                if ((suitable == null || suitable.Timestamp > currSlot.Timestamp))
                    suitable = currSlot;
            }
        }
        return suitable;
    }

    /// <summary>
    /// Empties a slot and gives its instance back to the pool with owner -1: any negative slotIndex
    /// means the definition slot, 0 and above a component slot. The slot is reset to ownership (-1,
    /// -1), so its SharedListIndex reads -1, which the cycling methods treat as lying before the
    /// first pool entry. An empty slot or out-of-range index only logs an error and raises no
    /// event.
    /// </summary>
    public void Unequip(int slotIndex)
    {
        if (slotIndex < 0)
        {
            WeaponDefinition currDefinition = WeaponDefinitionSlot.WeaponDefinitionReference;
            if (currDefinition != null)
            {
                PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.UnsubscribeOnDurabilityChanged(WeaponDefinitionSlot.OwnershipData, OnDefinitionDurabilityChangedListener);

                PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.SetWeaponDefinitionOwner(WeaponDefinitionSlot.OwnershipData, DefaultSharedListIndex);

                Debug.Log("On definition removed  comp: " + currDefinition.ID);

                WeaponDefinitionSlot.SetReference(new PlayerOwnershipData(DefaultSharedListIndex, ForcedSlotIndexNone), null);
                OnWeaponDefinitionRemoved.Invoke(currDefinition);
            }
            else
            {
                Debug.LogError("No definition to unequip");
            }
        }
        else
        {
            if (slotIndex < WeaponComponentSlots.Count && slotIndex >= 0)
            {
                WeaponComponentSlot slot = WeaponComponentSlots[slotIndex];
                WeaponComponent currComp = slot.WeaponComponentReference;
                if (currComp != null)
                {
                    PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.UnsubscribeOnDurabilityChanged(slot.OwnershipData, OnComponentDurabilityChangedListener);

                    PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.SetWeaponComponentOwner(slot.OwnershipData, DefaultSharedListIndex);

                    slot.SetReference(new PlayerOwnershipData(DefaultSharedListIndex, ForcedSlotIndexNone), null);
                    OnWeaponComponentRemoved.Invoke(slotIndex, currComp);
                }
                else
                {
                    Debug.LogError("Nothing to unequip from slot " + slotIndex);
                }
            }
            else
            {
                Debug.LogError("Invalid slot index " + slotIndex);
            }
        }
    }

    /// <summary>
    /// Searches forward from the entry after the current definition for one with unowned instances,
    /// wrapping to 0, and returns its pool index or -1. With 4 entries and current 1 it checks 2,
    /// 3, then 0. With no definition equipped the current index is -1, so the search covers 0 to
    /// the end.
    /// </summary>
    public int FindNextWeaponDefinitionIndex()
    {
        List<SharedWeaponDefinitionSlot> sharedDefinitions = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.WeaponDefinitionList;
        int currentIndex = WeaponDefinitionSlot.OwnershipData.SharedListIndex;

        int nextIndex = currentIndex + 1;

        if (nextIndex >= sharedDefinitions.Count)
        {
            nextIndex = 0;
        }

        for (int i = nextIndex; i < sharedDefinitions.Count; i++)
        {
            if (sharedDefinitions[i].HasUnownedInstances)
            {
                return i;
            }
        }

        for (int i = 0; i < currentIndex; i++)
        {
            if (sharedDefinitions[i].HasUnownedInstances)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Backward counterpart: with 4 entries and current 2 it checks 1, 0, then 3. A current index
    /// of 0 or -1 moves the start to the last entry.
    /// </summary>
    public int FindPreviousWeaponDefinitionIndex()
    {
        List<SharedWeaponDefinitionSlot> sharedDefinitions = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.WeaponDefinitionList;
        int currentIndex = WeaponDefinitionSlot.OwnershipData.SharedListIndex;

        int previousIndex = currentIndex - 1;

        if (previousIndex < 0)
        {
            previousIndex = sharedDefinitions.Count - 1;
        }

        for (int i = previousIndex; i >= 0; i--)
        {
            if (sharedDefinitions[i].HasUnownedInstances)
            {
                return i;
            }
        }

        for (int i = sharedDefinitions.Count - 1; i > currentIndex; i--)
        {
            if (sharedDefinitions[i].HasUnownedInstances)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Equips the found entry through Equip's pool-index path, which reuses a free instance of it
    /// rather than adding one; with nothing available only OnWeaponPartNotChanged is raised.
    /// </summary>
    public void NextWeaponDefinition()
    {
        List<SharedWeaponDefinitionSlot> sharedDefinitions = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.WeaponDefinitionList;

        int nextIndex = FindNextWeaponDefinitionIndex();

        if (nextIndex >= 0)
        {
            SharedWeaponDefinitionSlot nextDefinition = sharedDefinitions[nextIndex];
            Equip(true, nextDefinition.DefinitionReference.ID, nextIndex);
            OnNextWeaponPart.Invoke(ForcedSlotIndexNone); // sending forced index = none means weapon def is changed
        }
        else
        {
            OnWeaponPartNotChanged.Invoke(ForcedSlotIndexNone);
        }
    }

    /// <summary>
    /// Same as NextWeaponDefinition but searching backward; success also raises OnNextWeaponPart.
    /// </summary>
    public void PreviousWeaponDefinition()
    {
        List<SharedWeaponDefinitionSlot> sharedDefinitions = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.WeaponDefinitionList;

        int nextIndex = FindPreviousWeaponDefinitionIndex();

        if (nextIndex >= 0)
        {
            SharedWeaponDefinitionSlot newDefinition = sharedDefinitions[nextIndex];
            Equip(true, newDefinition.DefinitionReference.ID, nextIndex);
            OnNextWeaponPart.Invoke(ForcedSlotIndexNone); // sending forced index = none means weapon def is changed
        }
        else
        {
            OnWeaponPartNotChanged.Invoke(ForcedSlotIndexNone);
        }
    }

    /// <summary>
    /// Advances one component slot through the pool: each step takes the next entry with an unowned
    /// instance whose type the slot allows, and stepping past the last entry empties the slot, so
    /// the cycle runs empty, first fit, ..., last fit, empty. An empty slot has SharedListIndex -1,
    /// so its scan starts at entry 0. With loopThroughAll the scan wraps to entries before the
    /// current one instead of emptying. Equip gets slotIndex as the forced slot so the part lands
    /// in this exact slot.
    /// </summary>
    public void NextWeaponComponent(int slotIndex, bool loopThroughAll = false)
    {
        List<SharedWeaponComponentSlot> sharedComponents = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.WeaponComponentList;
        if (sharedComponents.Count > 0)
        {
            WeaponComponentSlot currSlot = WeaponComponentSlots[slotIndex];
            int currentIndex = currSlot.OwnershipData.SharedListIndex;

            int nextIndex = currentIndex + 1;

            // Example: with 3 entries and the slot on entry 2, nextIndex is 3, so without looping
            // the slot is emptied and OnNextWeaponPart still fires.
            if (nextIndex >= sharedComponents.Count && !loopThroughAll)
            {
                Unequip(slotIndex);
                OnNextWeaponPart.Invoke(slotIndex);
            }
            else
            {
                for (int i = nextIndex; i < sharedComponents.Count; i++)
                {
                    if (sharedComponents[i].HasUnownedInstances && currSlot.AllowedTypes.Contains(sharedComponents[i].ComponentReference.Type))
                    {
                        nextIndex = i;
                        SharedWeaponComponentSlot nextComponent = sharedComponents[nextIndex];
                        Equip(false, nextComponent.ComponentReference.ID, nextIndex, slotIndex);
                        OnNextWeaponPart.Invoke(slotIndex);
                        return;
                    }
                }

                if (loopThroughAll)
                {
                    for (int i = 0; i < currentIndex; i++)
                    {
                        if (sharedComponents[i].HasUnownedInstances && currSlot.AllowedTypes.Contains(sharedComponents[i].ComponentReference.Type))
                        {
                            nextIndex = i;
                            SharedWeaponComponentSlot nextComponent = sharedComponents[nextIndex];
                            Equip(false, nextComponent.ComponentReference.ID, nextIndex, slotIndex);
                            OnNextWeaponPart.Invoke(slotIndex);
                            return;
                        }
                    }
                }

                // No fitting entry ahead: a filled slot is emptied, which counts as a change,
                // while an already empty slot reports no change.
                if (currSlot.HasReference)
                {
                    Unequip(slotIndex);
                    OnNextWeaponPart.Invoke(slotIndex);
                }
                else
                {
                    OnWeaponPartNotChanged.Invoke(slotIndex);
                }
            }
        }
        else
        {
            Debug.LogWarning("No shared components");
            OnWeaponPartNotChanged.Invoke(slotIndex);
        }
    }

    /// <summary>
    /// Steps a component slot backward with the same filter as NextWeaponComponent, never wrapping
    /// below entry 0. From entry 0 the step reaches -1 and the slot is emptied; from an empty slot
    /// (index -1) it reaches -2 and wraps to the last entry, so backward cycling runs empty, last
    /// fit, ..., first fit, empty.
    /// </summary>
    public void PreviousWeaponComponent(int slotIndex)
    {
        List<SharedWeaponComponentSlot> sharedComponents = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.WeaponComponentList;
        if (sharedComponents.Count > 0)
        {
            WeaponComponentSlot currSlot = WeaponComponentSlots[slotIndex];
            int currentIndex = currSlot.OwnershipData.SharedListIndex;

            int nextIndex = currentIndex - 1;

            if (nextIndex == -1)
            {
                Unequip(slotIndex);
                OnPreviousWeaponPart.Invoke(slotIndex);
            }
            else
            {
                if (nextIndex < -1)
                {
                    nextIndex = sharedComponents.Count - 1;
                }

                for (int i = nextIndex; i >= 0; i--)
                {
                    if (sharedComponents[i].HasUnownedInstances && currSlot.AllowedTypes.Contains(sharedComponents[i].ComponentReference.Type))
                    {
                        nextIndex = i;
                        SharedWeaponComponentSlot nextComponent = sharedComponents[nextIndex];
                        Equip(false, nextComponent.ComponentReference.ID, nextIndex, slotIndex);
                        OnPreviousWeaponPart.Invoke(slotIndex);
                        return;
                    }
                }

                if (currSlot.HasReference)
                {
                    Unequip(slotIndex);
                    OnPreviousWeaponPart.Invoke(slotIndex);
                }
                else
                {
                    OnWeaponPartNotChanged.Invoke(slotIndex);
                }
            }
        }
        else
        {
            OnWeaponPartNotChanged.Invoke(slotIndex);
        }
    }

    /// <summary>
    /// Keeps stored pool entry indices valid after the entry at oldIndex is removed: equipped slots
    /// pointing past it move down one. With oldIndex 3, a slot on entry 5 moves to 4, while slots
    /// on entries 3 or lower are untouched. isWeaponDefinition picks the definition slot or all
    /// component slots.
    /// </summary>
    public void UpdateSharedListIndicesFromRemoval(bool isWeaponDefinition, int oldIndex)
    {
        if (isWeaponDefinition)
        {
            if (WeaponDefinitionSlot.HasReference)
            {
                if (WeaponDefinitionSlot.OwnershipData.SharedListIndex > oldIndex)
                {
                    WeaponDefinitionSlot.OwnershipData.SharedListIndex--;
                }
            }
        }
        else
        {
            for (int i = 0; i < WeaponComponentSlots.Count; i++)
            {
                WeaponComponentSlot component = WeaponComponentSlots[i];
                if (component.HasReference)
                {
                    if (component.OwnershipData.SharedListIndex > oldIndex)
                    {
                        component.OwnershipData.SharedListIndex--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same shift for instance indices inside one pool entry: only slots on entry sharedListIndex
    /// whose instance index exceeds oldIndex move down one, so instance 2 becomes 1 after instance
    /// 0 is removed.
    /// </summary>
    public void UpdatePartOwnershipIndicesFromRemoval(bool isWeaponDefinition, int oldIndex, int sharedListIndex)
    {
        // A negative sharedListIndex is rejected with an error and changes nothing.
        if (sharedListIndex < 0)
        {
            Debug.LogError("Updateing component ownership indices for shared list index = -1 is not allowed! Contact Robin for further info.");
            return;
        }

        if (isWeaponDefinition)
        {
            if (WeaponDefinitionSlot.HasReference)
            {
                if (WeaponDefinitionSlot.OwnershipData.SharedListIndex == sharedListIndex &&
                    WeaponDefinitionSlot.OwnershipData.ComponentOwnershipDataIndex > oldIndex)
                {
                    WeaponDefinitionSlot.OwnershipData.ComponentOwnershipDataIndex--;
                }
            }
        }
        else
        {
            for (int i = 0; i < WeaponComponentSlots.Count; i++)
            {
                WeaponComponentSlot component = WeaponComponentSlots[i];
                if (component.HasReference)
                {
                    if (component.OwnershipData.SharedListIndex == sharedListIndex &&
                        component.OwnershipData.ComponentOwnershipDataIndex > oldIndex)
                    {
                        component.OwnershipData.ComponentOwnershipDataIndex--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raises the change event only when a slot was actually selected.
    /// </summary>
    public void UnselectSlot()
    {
        if (SelectedSlotIndex != SelectedSlotIndexUnselectedValue)
        {
            int old = SelectedSlotIndex;
            SelectedSlotIndex = SelectedSlotIndexUnselectedValue;
            OnSelectedSlotIndexChanged.Invoke(old, SelectedSlotIndex);
        }
    }

    /// <summary>
    /// Moves selection forward over visible component slots and wraps to the definition slot. From
    /// nothing selected it goes to the definition slot; from -1 the scan starts at component 0.
    /// With slots [visible, hidden, visible] the order is -1, 0, 2, -1.
    /// </summary>
    public void SelectNextSlot()
    {
        if (SelectedSlotIndex == SelectedSlotIndexUnselectedValue)
        {
            SelectedSlotIndex = SelectedSlotIndexWeaponDefinitionValue;
            OnSelectedSlotIndexChanged.Invoke(SelectedSlotIndexUnselectedValue, SelectedSlotIndex);
        }
        else
        {
            for (int newIndex = SelectedSlotIndex + 1; newIndex < WeaponComponentSlots.Count; newIndex++)
            {
                if (WeaponComponentSlots[newIndex].IsVisibleInUI)
                {
                    int oldV = SelectedSlotIndex;
                    SelectedSlotIndex = newIndex;
                    OnSelectedSlotIndexChanged.Invoke(oldV, SelectedSlotIndex);
                    return;
                }
            }

            int old = SelectedSlotIndex;
            SelectedSlotIndex = SelectedSlotIndexWeaponDefinitionValue;
            OnSelectedSlotIndexChanged.Invoke(old, SelectedSlotIndex);
        }
    }

    /// <summary>
    /// Moves selection backward: from the definition slot or from nothing selected the scan starts
    /// at the last component slot, and passing below slot 0 lands on the definition slot. With
    /// [visible, hidden, visible] the order from -1 is 2, 0, -1, and from nothing selected it goes
    /// straight to slot 2.
    /// </summary>
    public void SelectPreviousSlot()
    {
        int startIndex = SelectedSlotIndexUnselectedValue;
        if (SelectedSlotIndex <= SelectedSlotIndexWeaponDefinitionValue)
        {
            startIndex = WeaponComponentSlots.Count - 1;
        }
        else
        {
            startIndex = SelectedSlotIndex - 1;
        }

        for (int newIndex = startIndex; newIndex >= 0; newIndex--)
        {
            if (WeaponComponentSlots[newIndex].IsVisibleInUI)
            {
                int oldV = SelectedSlotIndex;
                SelectedSlotIndex = newIndex;
                OnSelectedSlotIndexChanged.Invoke(oldV, SelectedSlotIndex);
                return;
            }
        }

        int old = SelectedSlotIndex;
        SelectedSlotIndex = SelectedSlotIndexWeaponDefinitionValue;
        OnSelectedSlotIndexChanged.Invoke(old, SelectedSlotIndex);
    }

    /// <summary>
    /// Acts on the selected slot only; with nothing selected it does nothing and raises no event.
    /// Component slots cycle without wrapping, so they pass through empty.
    /// </summary>
    public void NextWeaponPart()
    {
        if (SelectedSlotIndex != SelectedSlotIndexUnselectedValue)
        {
            if (SelectedSlotIndex == SelectedSlotIndexWeaponDefinitionValue)
            {
                NextWeaponDefinition();
            }
            else
            {
                NextWeaponComponent(SelectedSlotIndex);
            }
        }
    }

    public void PreviousWeaponPart()
    {
        if (SelectedSlotIndex != SelectedSlotIndexUnselectedValue)
        {
            if (SelectedSlotIndex == SelectedSlotIndexWeaponDefinitionValue)
            {
                PreviousWeaponDefinition();
            }
            else
            {
                PreviousWeaponComponent(SelectedSlotIndex);
            }
        }
    }

    /// <summary>
    /// Takes a raw SelectedSlotIndex value with no range check; the event fires only when the value
    /// changes.
    /// </summary>
    public void SelectSlotAtIndex(int index)
    {
        if (index != SelectedSlotIndex)
        {
            int oldV = SelectedSlotIndex;
            SelectedSlotIndex = index;
            OnSelectedSlotIndexChanged.Invoke(oldV, SelectedSlotIndex);
        }
    }

    /// <summary>
    /// The index is based on 0 being the weapon slot; indexes are shifted to account for invisible weapon slots
    /// </summary>
    /// <param name="index"></param>
    public void SelectSlotAtIndexZeroBased(int index)
    {
        // Throws KeyNotFoundException for a position the map lacks, including any position before
        // PrepareSelectableSlots has run, since the field starts as an empty map.
        int finalIndex = OuterIndexToFinalIndex[index];
        SelectSlotAtIndex(finalIndex);
    }

    /// <summary>
    /// Death and kicks give parts back to the pool; lobby picking also deletes one instance
    /// of each from the pool.
    /// </summary>
    void OnPlayerDiedListener(PlayerInterface playerInterface, DestroyPlayerEntityReasonType reason)
    {
        if (reason == DestroyPlayerEntityReasonType.GameplayDeath || 
            reason == DestroyPlayerEntityReasonType.KickPlayer)
        {
            UnequipAllReturnToShared();
        }
        else if (reason == DestroyPlayerEntityReasonType.LobbyPicking)
        {
            UnequipAllRemoveFromShared();
        }
        else
        {
            // Any other reason leaves every part equipped and only logs.
            Debug.LogError("Unhandled reason " + reason);
        }
    }


    /// <summary>
    /// Releases every equipped part back to the pool through Unequip; the HasReference checks keep
    /// empty slots from logging errors.
    /// </summary>
    public void UnequipAllReturnToShared()
    {
        if (WeaponDefinitionSlot.HasReference)
        {
            Unequip(-1);
        }
        for (int i = 0; i < WeaponComponentSlots.Count; i++)
        {
            if (WeaponComponentSlots[i].HasReference)
            {
                Unequip(i);
            }
        }
    }

    public void UnequipAllRemoveFromShared()
    {
        // Pool indices are collected before unequipping because Unequip resets each slot's
        // SharedListIndex to -1.
        int weaponDefSharedIndex = WeaponDefinitionSlot.OwnershipData.SharedListIndex;
        List<int> componentSharedIndices = new List<int>();
        for (int i = 0; i < WeaponComponentSlots.Count; i++)
        {
            if (WeaponComponentSlots[i].HasReference)
            {
                componentSharedIndices.Add(WeaponComponentSlots[i].OwnershipData.SharedListIndex);
            }
        }

        UnequipAllReturnToShared();

        SharedPlayerWeaponComponentManager shared = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager;

        // After release, one instance is removed from each recorded pool entry, one removal per
        // equipped component plus one for the definition entry.
        shared.RemoveDefinitionAtIndex(weaponDefSharedIndex, count: 1);
        for (int i = 0; i < componentSharedIndices.Count; i++)
        {
            shared.RemoveComponentAtIndex(componentSharedIndices[i], count: 1);
        }
    }

    /// <summary>
    /// Reports availability for the definition slot only while it is empty, using -1 as its slot
    /// key.
    /// </summary>
    public void CheckEmptySlotsDefinition(bool hasFreeDefinition)
    {
        if (!WeaponDefinitionSlot.HasReference)
        {
            OnEmptySlotPartContentAvailableChanged.Invoke(SelectedSlotIndexWeaponDefinitionValue, hasFreeDefinition);
        }
    }

    /// <summary>
    /// For each empty component slot, reports whether any of the given free types is allowed in it;
    /// filled slots get no event. An empty slot allowing type A with free types [B, A] reports
    /// true.
    /// </summary>
    public void CheckEmptySlotsComponent(List<WeaponComponentType> freeComponentTypes)
    {
        for (int i = 0; i < WeaponComponentSlots.Count; i++)
        {
            WeaponComponentSlot slot = WeaponComponentSlots[i];
            if (!slot.HasReference)
            {
                bool hasAppriopriate = false;
                for (int j = 0; j < freeComponentTypes.Count; j++)
                {
                    if (slot.AllowedTypesHashset.Contains(freeComponentTypes[j]))
                    {
                        hasAppriopriate = true;
                        break;
                    }
                }

                OnEmptySlotPartContentAvailableChanged.Invoke(i, hasAppriopriate);
            }
        }
    }

    /// <summary>
    /// Charges one shot to the definition instance and to each equipped component instance; the
    /// definition is charged without a HasReference check, unlike the components.
    /// </summary>
    public void ReportShotFired()
    {
        SharedPlayerWeaponComponentManager shared = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager;
        shared.ChangeDurabilityForDefinition(WeaponDefinitionSlot.OwnershipData, SingleShotDurabilityChange);
        for (int i = 0; i < WeaponComponentSlots.Count; i++)
        {
            if (WeaponComponentSlots[i].HasReference)
            {
                shared.ChangeDurabilityForComponent(WeaponComponentSlots[i].OwnershipData, SingleShotDurabilityChange);
            }
        }
    }
}
