/*
 * Keeps an entity's equipped items in typed slots and applies or removes each item's effects on
 * the entity's stats. Cache resolves the entity and builds ItemSlotDictionary from ItemSlotList,
 * so it has to run before any slot query, equip or unequip. Equipping an item creates one runtime
 * cooldown buff per triggered cooldown buff in the item's data, kept per slot type and ticked in
 * Update, and hooks up a cloned trigger event for each. Unequipping tears them down. Items are
 * parented under FinalItemParent while equipped and detached on removal, and both changes raise an
 * event.
 */
using StatSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatEntityItemManager : MonoBehaviour, IInterfaceInitializable
{
    public StatEntity Entity;

    private EntityInterface _entityInterface;
    
    public Transform ItemParent;
    private Transform _transform;
    /// <summary>
    /// Returns ItemParent when it is set. Otherwise it returns the manager's own transform, which
    /// is fetched once and cached in _transform.
    /// </summary>
    public Transform FinalItemParent
    {
        get
        {
            if (ItemParent == null)
            {
                if (_transform == null)
                {
                    _transform = transform;
                }
                return _transform;
            }
            return ItemParent;
        }
    }

    /// <summary>
    /// The default slots are one each of Hull, Shield and Drive. Slot types must be unique, since
    /// InitializeDictionary adds each one as a dictionary key.
    /// </summary>
    public List<EquippableItemSlot> ItemSlotList = new List<EquippableItemSlot>()
    {
        new EquippableItemSlot()
        {
            SlotType = EquippableItemSlotType.Hull,
        },
        new EquippableItemSlot()
        {
            SlotType = EquippableItemSlotType.Shield,
        },
        new EquippableItemSlot()
        {
            SlotType = EquippableItemSlotType.Drive,
        },
    };

    public Dictionary<EquippableItemSlotType, EquippableItemSlot> ItemSlotDictionary;
    /// <summary>
    /// IDs of items equipped at least once by this manager. Nothing here removes an ID, so
    /// re-equipping a previously worn item passes false to ApplyToEntity.
    /// </summary>
    public HashSet<string> AlreadyEquippedItemIDS = new HashSet<string>();

    public SafeEvent<EquippableItem, EquippableItemSlotType> OnItemEquipped = new SafeEvent<EquippableItem, EquippableItemSlotType>();
    public SafeEvent<EquippableItem, EquippableItemSlotType> OnItemUnequipped = new SafeEvent<EquippableItem, EquippableItemSlotType>();

    /// <summary>
    /// Runtime cooldown buffs per slot type, created on equip and destroyed on unequip. Once a
    /// slot's list is created, it is emptied but kept.
    /// </summary>
    private Dictionary<EquippableItemSlotType, List<RuntimeTriggeredCooldownBuff>> _runtimeTriggeredCooldownBuffs =  new Dictionary<EquippableItemSlotType, List<RuntimeTriggeredCooldownBuff>>(EquippableItemSlotTypeComparer.Comparer);

    /// <summary>
    /// Fills _entityInterface and Entity only when they are not already set, so a value from the
    /// inspector or Awake wins. It then rebuilds the slot dictionary.
    /// </summary>
    public virtual void Cache(TargetInterface ownerInterface)
    {
        if (_entityInterface == null)
        {
            _entityInterface = ownerInterface.AsEntityInterface;

            if (_entityInterface == null)
            {
                Debug.LogError($"EntityInterface component not found from StatEntityItemManager on {gameObject.name}", gameObject);
            }
        }

        if (Entity == null)
        {
            Entity = _entityInterface.DestroyableStatEntity;

            if (Entity == null)
            {
                Debug.LogError($"StatEntity component not found from StatEntityItemManager on {gameObject.name}", gameObject);
            }
        }

        InitializeDictionary();
    }

    public virtual void OnSetup()
    {
    }

    public virtual void OnStart()
    {
    }

    public virtual void OnStop()
    {
    }

    public virtual void OnReset()
    {
    }

    /// <summary>
    /// Looks for a StatEntity on this object or a parent when none is assigned. Cache later takes
    /// the entity interface's entity only if this still left Entity null.
    /// </summary>
    protected virtual void Awake()
    {
        if(Entity == null)
        {
            Entity = GetComponentInParent<StatEntity>();

            if (Entity == null)
            {
                Debug.LogError($"StatEntity component not found from StatEntityItemManager on {gameObject.name}", gameObject);
            }
        }
    }

    void Update()
    {
        // Advances every runtime cooldown by this frame's time. Slots emptied by unequip keep an
        // empty list and cost only the loop.
        if (_runtimeTriggeredCooldownBuffs.Count > 0)
        {
            foreach (var listOfCooldowns in _runtimeTriggeredCooldownBuffs.Values)
            {
                for (int i = 0; i < listOfCooldowns.Count; i++)
                {
                    listOfCooldowns[i].UpdateCooldown(Time.deltaTime);
                }
            }
        }
    }

    private void InitializeDictionary()
    {
        // Builds a fresh dictionary over the same slot objects held in ItemSlotList, so slot
        // contents set through either one stay in sync.
        ItemSlotDictionary = new Dictionary<EquippableItemSlotType, EquippableItemSlot>(EquippableItemSlotTypeComparer.Comparer);

        for (int i = 0; i < ItemSlotList.Count; i++)
        {
            ItemSlotDictionary.Add(ItemSlotList[i].SlotType, ItemSlotList[i]);
        }
    }

    /// <summary>
    /// Logs a warning for a slot type that is not configured and returns false for it, just as it
    /// does for an empty slot.
    /// </summary>
    public bool HasItemOnSlot(EquippableItemSlotType slotType)
    {
        if(!ItemSlotDictionary.ContainsKey(slotType))
        {
            Debug.LogWarning($"ItemManager's Dictionary does not contain the slot of type {slotType}");
        }
        return ItemSlotDictionary.ContainsKey(slotType) && ItemSlotDictionary[slotType].HasItem;
    }

    /// <summary>
    /// Puts the item in the slot and returns the item it displaced, or null when the slot was
    /// empty. The slot type must be present in ItemSlotList: HasItemOnSlot only warns, and the
    /// dictionary lookup that follows throws for a missing key.
    /// </summary>
    public virtual EquippableItem EquipItem(EquippableItem item, EquippableItemSlotType slotType)
    {
        EquippableItem unequippedItem = null;

        if (HasItemOnSlot(slotType))
        {
            unequippedItem = UnequipItem(slotType);
        }

        EquippableItemSlot slot = ItemSlotDictionary[slotType];

        slot.Item = item;

        if (!_runtimeTriggeredCooldownBuffs.ContainsKey(slotType))
        {
            _runtimeTriggeredCooldownBuffs[slotType] = new List<RuntimeTriggeredCooldownBuff>();
        }

        // Creates one runtime buff per entry in the item's TriggeredCooldownBuffsList. When the
        // buff has an activation event, a clone of it is set up for this runtime buff, so each
        // equipped instance listens on its own.
        for (int i = 0; i < item.Data.TriggeredCooldownBuffsList.Count; i++)
        {
            RuntimeTriggeredCooldownBuff newInstance = ScriptableObject.CreateInstance<RuntimeTriggeredCooldownBuff>();

            newInstance.Buff = item.Data.TriggeredCooldownBuffsList[i];
            newInstance.Setup(Entity);

            if (newInstance.Buff.BuffActivationEventAssetReference)
            {
                newInstance.TriggerEventScriptableObjectInstance = newInstance.Buff.BuffActivationEventAssetReference.Clone();
                newInstance.TriggerEventScriptableObjectInstance.Setup(newInstance, _entityInterface);
            }

            _runtimeTriggeredCooldownBuffs[slotType].Add(newInstance);
        }

        // ApplyToEntity gets true only the first time an item ID is equipped here, and false on
        // every later equip of that ID.
        if (!AlreadyEquippedItemIDS.Contains(item.ID))
        {
            AlreadyEquippedItemIDS.Add(item.ID);
            item.ApplyToEntity(Entity, true);
        }
        else
        {
            item.ApplyToEntity(Entity, false);
        }

        // Resets the local transform so the item sits exactly at the parent's origin, unrotated
        // and at unit scale.
        item.transform.SetParent(FinalItemParent);
        item.transform.localPosition = Vector3.zero;
        item.transform.localRotation = Quaternion.identity;
        item.transform.localScale = Vector3.one;

        OnItemEquipped.Invoke(item, slotType);
        return unequippedItem;
    }

    /// <summary>
    /// Reverses the item's stat effects and clears the slot. It then unsets and destroys each
    /// cooldown buff and its trigger event instance before emptying the list. Returns the removed
    /// item, or null when the slot is empty or not configured.
    /// </summary>
    public virtual EquippableItem UnequipItem(EquippableItemSlotType slotType)
    {
        if (HasItemOnSlot(slotType))
        {
            var slot = ItemSlotDictionary[slotType];

            var item = slot.Item;
            item.UnapplyFromEntity(Entity);
            slot.Item = null;

            var cooldowns = _runtimeTriggeredCooldownBuffs[slotType];

            for (int i = 0; i < cooldowns.Count; i++)
            {
                var cooldown = cooldowns[i];
                if (cooldown.TriggerEventScriptableObjectInstance != null)
                {
                    cooldown.TriggerEventScriptableObjectInstance.Unsetup(cooldown);
                    Destroy(cooldown.TriggerEventScriptableObjectInstance);
                }
                Destroy(cooldown);
            }

            _runtimeTriggeredCooldownBuffs[slotType].Clear();

            // Detaching moves the item to the scene root, and SetParent's default keeps its world
            // position.
            item.transform.SetParent(null);

            OnItemUnequipped.Invoke(item, slotType);
            return item;
        }

        return null;
    }

    /// <summary>
    /// Walks every value of the slot type enum rather than ItemSlotList, so enum values without a
    /// configured slot log a warning. Returns the removed items in enum order.
    /// </summary>
    public List<EquippableItem> UnequipAllItems()
    {
        List<EquippableItem> list = new List<EquippableItem>();

        var values = (EquippableItemSlotType[])Enum.GetValues(typeof(EquippableItemSlotType));

        for (int i = 0; i < values.Length; i++)
        {
            var slotType = values[i];
            if (HasItemOnSlot(slotType))
            {
                list.Add(UnequipItem(slotType));
            }
        }
        return list;
    }
}
