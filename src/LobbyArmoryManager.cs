using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The singleton that manages parts availability in the lobby state
/// </summary>
public class LobbyArmoryManager : MonoBehaviour {

   #region Private Module
   /// <summary>
   /// Set by Start or by the lazy Instance getter, and cleared in OnDestroy, so RawInstance can be
   /// null while Instance looks the object up.
   /// </summary>
   private static LobbyArmoryManager _instance;

   /// <summary>
   /// Save key for the persisted seed, which both SetupFreeComponents and NextSeed read through
   /// _setupSeed.
   /// </summary>
   private const string ARMORY_SEED_KEY = "ARMORY_SETUP_SEED_KEY";

   /// <summary>
   /// One list per WeaponComponentType, indexed by the enum's int value, holding the components
   /// handed out from the shared pool.
   /// </summary>
   private List<WeaponComponent>[] _addedComponentsPerSlotType;
   private List<WeaponDefinition> _addedDefinitions = new List<WeaponDefinition>();

   /// <summary>
   /// Keyed by player ID 0 to 3; each list holds that player's free part IDs. It is static so
   /// GivePlayerFreeComponents can still read it when no instance exists.
   /// </summary>
   public static Dictionary<int, List<string>> PlayerFreeComponentsMap;

   private bool _isSetup = false;
   private bool _isQuitting = false;

   /// <summary>
   /// Not referenced anywhere in this class.
   /// </summary>
   private static Action sc;

   #endregion

   #region Public Module

   [Header("Progression flags")]
   public string FreeComponentsGrantedFlag = "FREE_COMPONENTS_GRANTED";

   [Header("Item list")]
   public List<LobbyItemStateMachine> Items = new List<LobbyItemStateMachine>();

   public static LobbyArmoryManager RawInstance {
      get {
         return _instance;
      }
   }
   /// <summary>
   /// Lazy lookup. If no LobbyArmoryManager exists in the scene, FindObjectOfType returns null and
   /// the Setup call throws.
   /// </summary>
   public static LobbyArmoryManager Instance {
      get {
         if (_instance == null) {
            _instance = FindObjectOfType<LobbyArmoryManager>();
            // Setup is guarded by _isSetup, so the later call from Start does nothing extra.
            _instance.Setup();
         }

         return _instance;
      }
   }

   /// <summary>
   /// With no live instance, the free parts are equipped straight from the static map; otherwise
   /// the full reset path also refunds bought parts and returns pool instances.
   /// </summary>
   public static void GivePlayerFreeComponents(PlayerInterface pi) {
      if (_instance == null) {
         // Throws if the map was never filled, or was nulled on application quit.
         List<string> playerComponents = PlayerFreeComponentsMap[pi.PlayerID];
         for (int i = 0; i < playerComponents.Count; i++) {
            string item = playerComponents[i];
            if (string.IsNullOrEmpty(item)) {
               continue;
            }

            WeaponComponent wpnDef = WeaponComponentManager.Instance.GetComponentByID(item);
            if (wpnDef == null) {
               continue;
            }

            PlayerOwnershipData pod = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.AddWeaponComponent(wpnDef);

            // The instance just added is marked free so it is neither charged nor refunded later.
            PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetComponentAtIndex(pod.SharedListIndex).OwnershipData[pod.ComponentOwnershipDataIndex].IsFree = true;

            // Equip needs the shared list index of the component ID; GetIndexOfComponentID gives
            // the first matching entry.
            int index = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetIndexOfComponentID(item);

            pi.PlayerWeaponComponentManager.Equip(false, item, index);
         }
      } else {
         _instance.ResetPlayerLoadout(pi);
      }
   }


   /// <summary>
   /// Sets the current random number generation seed, based on a static persisted one
   /// </summary>
   public static void NextSeed() {
      // We preserve initial seed
      UnityEngine.Random.State oldRandomState = UnityEngine.Random.state;

      // This sets the seed for first setup
      UnityEngine.Random.InitState(_setupSeed);

      // Use the updated values to generate new seed
      SaveLoadManager.Save(ARMORY_SEED_KEY, UnityEngine.Random.Range(int.MinValue, int.MaxValue));
      // Restoring the saved state means reseeding here leaves gameplay randomness unchanged.
      UnityEngine.Random.state = oldRandomState;
   }
   #endregion


   #region Event Receiver
   /// <summary>
   /// This method gets called when the singleton's game object has been enabled
   /// </summary>
   void Start() {
      // The first Start to run claims the singleton, unless Instance already set it lazily.
      if (_instance == null) {
         _instance = this;
      }

      // Any later duplicate destroys its own GameObject, so only one manager keeps its listeners.
      if (_instance != this) {
         Destroy(gameObject);
      } else {
         Setup();
      }
   }

   #endregion

   #region Public Interface
   /// <summary>
   /// Initializes the singleton
   /// </summary>
   public void Setup() {
      // Setup can be reached from both Start and Instance; this flag makes it run only once.
      if (!_isSetup) {
         _isSetup = true;

         for (int i = 0; i < Items.Count; i++) {
            Items[i].Setup();
         }

         // Enact shared pool handling
         SetupSharedPoolHandling();

         // Setups the result arrays
         _addedComponentsPerSlotType = new List<WeaponComponent>[Enum.GetValues(typeof(WeaponComponentType)).Length];
         // Enum values are used as array indices, so this assumes WeaponComponentType values are
         // contiguous from 0.
         for (int typeIndex = 0; typeIndex < _addedComponentsPerSlotType.Length; typeIndex++) {
            _addedComponentsPerSlotType[typeIndex] = new List<WeaponComponent>();
         }

         // The quit listener is added only on the first setup in the app's life, because after
         // that the map is no longer null.
         if (ReferenceEquals(PlayerFreeComponentsMap, null)) {
            ApplicationManager.Instance.OnApplicationQuitEvent.AddListener(RemoveDictionaryReferenceListener);
         }
         // The map is rebuilt on every setup, so free parts from an earlier lobby are dropped.
         PlayerFreeComponentsMap = new Dictionary<int, List<string>>();

         SetupFreeComponents();


         // Listen to player spawning
         PlayerReferenceManager.Instance.OnPlayerEntitySpawned.AddListener(SubscribeToPlayer);

         // Players who spawned before this listener existed are subscribed by hand.
         PlayerReferenceManager.Instance.ForeachActivePlayerInterface((PlayerData pd) => { SubscribeToPlayer(pd); });

         AccountReferenceManager.Instance.GlobalProgressionManager.OnWeaponPartResearched.AddListener(OnWeaponResearchedListener);
      }
   }


   void OnApplicationQuit() {
      _isQuitting = true;
   }

   /// <summary>
   /// During quit, the referenced managers may already be destroyed, so removing listeners is
   /// skipped.
   /// </summary>
   void OnDisable() {
      if (!_isQuitting) {
         SharedPlayerWeaponComponentManager sharedManager = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager;
         sharedManager.OnWeaponPartAdded.RemoveListener(OnWeaponPartAddedListener);

         PlayerReferenceManager.Instance.OnPlayerEntitySpawned.RemoveListener(SubscribeToPlayer);
         AccountReferenceManager.Instance.GlobalProgressionManager.OnWeaponPartResearched.RemoveListener(OnWeaponResearchedListener);

         PlayerReferenceManager.Instance.ForeachActivePlayerInterface((PlayerData pd) => { UnsubscribeFromPlayer(pd); });
      }
   }

   void OnDestroy() {
      if (_instance == this) {
         _instance = null;
      }
   }
   #endregion

   #region Controller Methods
   /// <summary>
   /// Picks a random researched component of each type for every player, using a saved seed
   /// </summary>
   private void SetupFreeComponents() {
      // We preserve initial seed
      UnityEngine.Random.State oldRandomState = UnityEngine.Random.state;

      // This sets the seed for first setup
      UnityEngine.Random.InitState(_setupSeed);

      // Every enum value counts as a slot type. A type with no researched parts adds no entry, so
      // a player's list can be shorter than the enum.
      WeaponComponentType[] allowedWeaponTypeList = (WeaponComponentType[])System.Enum.GetValues(typeof(WeaponComponentType));
      Dictionary<string, GlobalProgressionManager.WeaponPartProgressData> weaponProgressionData = AccountReferenceManager.Instance.GlobalProgressionManager.Data.WeaponProgressionData;
      List<string> valids = new List<string>();

      // The lobby is fixed at four players; every ID gets an entry even if that player is not
      // active.
      for (int playerID = 0; playerID < 4; playerID++) {

         for (int typeIndex = 0; typeIndex < allowedWeaponTypeList.Length; typeIndex++) {
            WeaponComponentType type = allowedWeaponTypeList[typeIndex];

            valids.Clear();
            // Must obtain list from research earned parts of that type
            foreach (KeyValuePair<string, GlobalProgressionManager.WeaponPartProgressData> weaponPartEntity in weaponProgressionData) {
               if (weaponPartEntity.Value.IsResearched) {
                  string weaponId = weaponPartEntity.Key;
                  WeaponComponent wpnDef = WeaponComponentManager.Instance.GetComponentByID(weaponId);

                  if (wpnDef == null) {
                     continue;
                  }

                  if (wpnDef.Type == type) {
                     valids.Add(weaponId);
                  }
               }
            }

            // Create the player entry if missing
            if (!PlayerFreeComponentsMap.ContainsKey(playerID)) {
               PlayerFreeComponentsMap.Add(playerID, new List<string>());
            }

            // choose random component
            if (valids.Count > 0) {
               // The draws depend on the seed and on the order of the dictionary, so the same seed
               // picks the same parts only while the research data stays the same.
               int randomIndex = UnityEngine.Random.Range(0, valids.Count);

               PlayerFreeComponentsMap[playerID].Add(valids[randomIndex]);
            }
         }
      }

      // Updates research
      GlobalProgressionManager progMan = AccountReferenceManager.Instance.GlobalProgressionManager;
      // Only valids from the last loop pass are counted, that is, the last player and the last
      // enum type.
      int freeComponents = 0;
      for (int i = 0; i < valids.Count; i++) {
         // A part counts as truly free only if it was researched on its own and not unlocked by an
         // override.
         if (!progMan.Data.WeaponProgressionData[valids[i]].IsResearchedOverride) {
            freeComponents++;
         }
      }

      if (freeComponents > 0) {
         // Flag FREE_COMPONENTS_GRANTED is added when, for example, 2 of 3 valid parts have no
         // override (freeComponents = 2).
         Debug.Log("SETTING " + FreeComponentsGrantedFlag + " for truly free " + freeComponents, this);
         AccountReferenceManager.Instance.GlobalProgressionManager.Data.AddProgressionFlag(FreeComponentsGrantedFlag);
      }


      // Restore random number generator
      UnityEngine.Random.state = oldRandomState;
   }

   /// <summary>
   /// Listener should anything happen to player weapon components or definitions
   /// </summary>
   private void SetupSharedPoolHandling() {
      SharedPlayerWeaponComponentManager sharedManager = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager;
      sharedManager.OnWeaponPartAdded.AddListener(OnWeaponPartAddedListener);
   }
   /// <summary>
   /// Removes listeners to dirtying player stuff events
   /// </summary>
   /// <param name="playerData"></param>
   private void UnsubscribeFromPlayer(PlayerData playerData) {
      playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponComponentReplaced.RemoveListener(OnWeaponComponentReplacedListener);
      playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponComponentRemoved.RemoveListener(OnWeaponComponentRemovedListener);
      playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponComponentAdded.RemoveListener(OnWeaponComponentAddedListener);
      playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponDefinitionAdded.RemoveListener(OnWeaponDefinitionAdded);
      playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponDefinitionRemoved.RemoveListener(OnWeaponDefinitionRemoved);
      playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponDefinitionReplaced.RemoveListener(OnWeaponDefinitionReplaced);
   }
   /// <summary>
   /// Adds the needed listeners that hook on player's weapon parts state
   /// </summary>
   /// <param name="playerData"></param>
   private void SubscribeToPlayer(PlayerData playerData) {
      if (playerData.SessionData.Interface != null) {
         // The ship's default weapon definition is added to the player's free list. Passing a null
         // oldData means nothing is removed.
         SetPlayerLoadout(playerData.PlayerID, null, ShipDataManager.Instance.GetShipByID(playerData.SessionData.PlayerShipDataID));

         playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponComponentReplaced.AddListener(OnWeaponComponentReplacedListener);
         playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponComponentRemoved.AddListener(OnWeaponComponentRemovedListener);
         playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponComponentAdded.AddListener(OnWeaponComponentAddedListener);
         playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponDefinitionAdded.AddListener(OnWeaponDefinitionAdded);
         playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponDefinitionRemoved.AddListener(OnWeaponDefinitionRemoved);
         playerData.SessionData.Interface.PlayerWeaponComponentManager.OnWeaponDefinitionReplaced.AddListener(OnWeaponDefinitionReplaced);
      }
   }

   public void RefreshLobbyStateItems() {
      for (int i = 0; i < Items.Count; i++) {
         Items[i].Refresh();
      }
   }

   /// <summary>
   /// Resets a braindead loadout to one from a prefilled list
   /// </summary>
   /// <param name="go"></param>
   public void ResetPlayerLoadout(GameObject go) {
      PlayerInterface playerInterface = go.GetComponentInParent<PlayerInterface>();

      if (playerInterface) {
         ResetPlayerLoadout(playerInterface);
      }
   }

   /// <summary>
   /// On first load, a seed from the current millisecond (0 to 999) is saved; after that, the
   /// stored value is returned.
   /// </summary>
   private static int _setupSeed {
      get {
         int randomSeed;

         // Obtain a integer seed value from the saved settings, preferrably a random value in the first load
         if (!SaveLoadManager.Load(ARMORY_SEED_KEY, out randomSeed, false)) {
            randomSeed = System.DateTime.Now.Millisecond;
            SaveLoadManager.Save(ARMORY_SEED_KEY, randomSeed);
         }

         return randomSeed;
      }
   }

   /// <summary>
   /// Nulling the map on quit lets the next play session re-add the quit listener in Setup.
   /// </summary>
   private static void RemoveDictionaryReferenceListener() {
      PlayerFreeComponentsMap = null;
   }

   public void SetPlayerLoadout(int playerID, PlayerEntityData oldData, PlayerEntityData newData) {
      if (oldData != null) {
         // Throws KeyNotFoundException for a player ID outside 0 to 3.
         if (PlayerFreeComponentsMap[playerID].Contains(oldData.DefaultWeaponDefinitionID)) {
            PlayerFreeComponentsMap[playerID].Remove(oldData.DefaultWeaponDefinitionID);
         }
      }

      if (newData != null) {
         if (!PlayerFreeComponentsMap[playerID].Contains(newData.DefaultWeaponDefinitionID)) {
            // The default definition is added only once, even if the same ship is chosen again.
            PlayerFreeComponentsMap[playerID].Add(newData.DefaultWeaponDefinitionID);
         }
      }
   }
   /// <summary>
   /// Removes any non-set part by the player, puting each parts back in the remaining parts pool
   /// </summary>
   /// <param name="pi"></param>
   public void ResetPlayerLoadout(PlayerInterface pi) {
      SharedPlayerWeaponComponentManager sharedManager = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager;

      // This is the same list object held in the map, not a copy, so it must not be changed while
      // it is looped over.
      List<string> equipBackup = PlayerFreeComponentsMap[pi.PlayerID];
      // Preserve the equipped parts, resetting anything else
      foreach (string partID in equipBackup) {
         bool isDefinition = true;
         int sharedListIndex = sharedManager.GetIndexOfDefinitionID(partID);
         SharedWeaponPartSlot sharedSlot = null;
         if (sharedListIndex == -1) {
            isDefinition = false;

            sharedListIndex = sharedManager.GetIndexOfComponentID(partID);
            if (sharedListIndex == -1) {
               continue;
            }
            sharedSlot = sharedManager.GetComponentAtIndex( sharedListIndex );
         } else {
            sharedSlot = sharedManager.GetDefinitionAtIndex(sharedListIndex);
         }

         List<PartInstanceOwnershipData> ownershipDataList = sharedSlot.OwnershipData;

         int instanceIndex = -1;
         // Obtains a free instance, preferring the player's own or an unowned one
         for (int i = 0; i < ownershipDataList.Count; i++) {
            // A free instance owned by this player is taken at once; otherwise the last unowned
            // free one wins, and failing that the first free one.
            if (ownershipDataList[i].IsFree) {
               if ( ownershipDataList[i].PlayerIndex == pi.PlayerID ) {
                  instanceIndex = i;
                  break;
               }
               if ( instanceIndex == -1 || ownershipDataList[i].IsUnowned ) {
                  instanceIndex = i;
               }
            }
         }

         // If one was found, release its ownership
         if (instanceIndex >= 0) {
            // The pool count is lowered before the ownership is removed, so the limit checks in
            // AddWeaponPart see the released slot.
            UnregisterWeaponPart(sharedSlot.PartData);

            if (isDefinition) {
               sharedManager.RemoveDefinitionOwnershipData(sharedListIndex, instanceIndex);
            } else {
               sharedManager.RemoveComponentOwnershipData(sharedListIndex, instanceIndex);
            }
         }
      }

      PlayerWeaponComponentManager playerComponentManager = pi.PlayerWeaponComponentManager;

      // Reinserting current loadout for possible reset
      if (playerComponentManager.WeaponDefinitionSlot.HasReference && !playerComponentManager.WeaponDefinitionSlot.WeaponDefinitionInstance.OwnershipData.IsFree) {
         PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits += PriceDataManager.GetWeaponPriceDescriptorFor(playerComponentManager.WeaponDefinitionSlot.WeaponDefinitionReference.ID).LobbyPurchasePrice;

         WeaponDefinitionSlot slot = playerComponentManager.WeaponDefinitionSlot;
         UnregisterWeaponPart(slot.WeaponDefinitionReference);

         PlayerOwnershipData ownershipData = slot.OwnershipData;
         sharedManager.RemoveDefinitionOwnershipData(ownershipData.SharedListIndex, ownershipData.ComponentOwnershipDataIndex);
      }
      for (int i = 0; i < playerComponentManager.WeaponComponentSlots.Count; i++) {
         if (playerComponentManager.WeaponComponentSlots[i].HasReference && !playerComponentManager.WeaponComponentSlots[i].WeaponComponentInstance.OwnershipData.IsFree) {
            PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits += PriceDataManager.GetWeaponPriceDescriptorFor(playerComponentManager.WeaponComponentSlots[i].WeaponComponentReference.ID).LobbyPurchasePrice;

            WeaponComponentSlot slot = playerComponentManager.WeaponComponentSlots[i];
            UnregisterWeaponPart(slot.WeaponComponentReference);

            PlayerOwnershipData ownershipData = slot.OwnershipData;
            sharedManager.RemoveComponentOwnershipData(ownershipData.SharedListIndex, ownershipData.ComponentOwnershipDataIndex);
         }
      }

      // Add free parts
      AddFreeWeaponParts(pi, equipBackup);
   }

   #endregion


   #region Part Handling
   /// <summary>
   /// Adds a part in the registered list of weapons
   /// </summary>
   /// <param name="weaponPart"></param>
   public void RegisterWeaponPart(BaseWeaponPart weaponPart) {
      WeaponDefinition definition = weaponPart as WeaponDefinition;
      if (definition != null) {
         _addedDefinitions.Add(definition);
      } else {
         WeaponComponent component = weaponPart as WeaponComponent;
         // Anything that is not a definition is cast to WeaponComponent; any other BaseWeaponPart
         // type throws here.
         _addedComponentsPerSlotType[(int)component.Type].Add(component);
      }
   }
   /// <summary>
   /// Removes a part from the registered list of weapons
   /// </summary>
   /// <param name="weaponPart"></param>
   public void UnregisterWeaponPart(BaseWeaponPart weaponPart) {
      WeaponDefinition definition = weaponPart as WeaponDefinition;
      if (definition != null) {
         _addedDefinitions.Remove(definition);
      } else {
         WeaponComponent component = weaponPart as WeaponComponent;
         _addedComponentsPerSlotType[(int)component.Type].Remove(component);
      }
   }


   /// <summary>
   /// Definitions are equipped first, then components, so components have a weapon to attach to. An
   /// ID with no match becomes a null part and throws later.
   /// </summary>
   public void AddFreeWeaponParts(PlayerInterface pi, List<string> ids) {
      List<BaseWeaponPart> weaponParts = new List<BaseWeaponPart>();

      foreach (string id in ids) {
         BaseWeaponPart wp = WeaponComponentManager.Instance.GetByID(id);
         if (wp is WeaponDefinition) {
            AddFreeWeaponPart(pi, wp);
         } else {
            weaponParts.Add(wp);
         }
      }

      foreach (BaseWeaponPart wp in weaponParts) {
         AddFreeWeaponPart(pi, wp);
      }
   }
   /// <summary>
   /// Adds a given weapon part, setting it as an free part
   /// </summary>
   /// <param name="playerInterface"></param>
   /// <param name="newPart"></param>
   public void AddFreeWeaponPart(PlayerInterface playerInterface, BaseWeaponPart newPart) {
      PlayerOwnershipData ownershipData = AddWeaponPart(playerInterface, newPart);

      int sharedListIndex = ownershipData.SharedListIndex;
      int instanceIndex = ownershipData.ComponentOwnershipDataIndex;

      if (newPart is WeaponDefinition) {
         PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetDefinitionAtIndex(sharedListIndex).OwnershipData[instanceIndex].IsFree = true;
      } else {
         PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetComponentAtIndex(sharedListIndex).OwnershipData[instanceIndex].IsFree = true;
      }
   }
   /// <summary>
   /// Attempts to add a weapon component to the player's list
   /// </summary>
   /// <param name="playerInterface"></param>
   /// <param name="newPart"></param>
   /// <returns></returns>
   public PlayerOwnershipData AddWeaponPart(PlayerInterface playerInterface, BaseWeaponPart newPart) {
      SharedPlayerWeaponComponentManager sharedPlayerComponentManager = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager;
      PlayerWeaponComponentManager playerManager = playerInterface.PlayerWeaponComponentManager;

      WeaponDefinition definitionPart = newPart as WeaponDefinition;

      if (definitionPart) {
         RegisterWeaponPart(definitionPart);
         PlayerOwnershipData data = playerManager.Equip(true, newPart.ID);

         // If we have found a part in the registering process that is over the limit of active player count
         // then we remove it so it can be used by another player
         if ( _addedDefinitions.Count > PlayerReferenceManager.Instance.ActivePlayerCount) {

            // Finds other than the new entry
            int index = FindExchangeDefinitionIndex();

            if (index >= 0) {
               UnregisterWeaponPart(sharedPlayerComponentManager.GetDefinitionAtIndex(index).DefinitionReference);

               // Removes the item, replacing with stock item
               sharedPlayerComponentManager.RemoveDefinitionAtIndex(index, true, 1);
            }
         }

         return data;
      } else {
         WeaponComponent part = newPart as WeaponComponent;

         // The list is fetched before registering, so its count already includes the new part when
         // it is checked below.
         List<WeaponComponent> contextList = _addedComponentsPerSlotType[(int)part.Type];

         RegisterWeaponPart(part);
         PlayerOwnershipData data = playerManager.Equip(false, newPart.ID);

         // If we have found a part in the registering process that is over the limit of active player count
         // then we remove it so it can be used by another player
         if ( contextList.Count > PlayerReferenceManager.Instance.ActivePlayerCount ) {

            // Finds other than the new entry
            int index = FindExchangeComponentIndexForType(part.Type);

            if (index >= 0) {
               UnregisterWeaponPart(sharedPlayerComponentManager.GetComponentAtIndex( index ).ComponentReference);

               // Removes the item, replacing with stock item
               sharedPlayerComponentManager.RemoveComponentAtIndex(index, true, -1);
            }
         }

         return data;
      }
   }

   /// <summary>
   /// Attempts to add a weapon component to the player's list
   /// </summary>
   /// <param name="playerInterface"></param>
   /// <param name="newPartID"></param>
   /// <returns></returns>
   public PlayerOwnershipData AddWeaponPart(PlayerInterface playerInterface, string newPartID) {
      return AddWeaponPart(playerInterface, WeaponComponentManager.Instance.GetByID(newPartID));
   }

   /// <summary>
   /// The result is the new part's lobby price minus the refund for the bought part it would
   /// replace. For example, 300 - 120 = 180; a free or empty slot counts as 0.
   /// </summary>
   public int GetCostForPlayer(PlayerInterface playerInterface, string partId) {
      int currentEquipedPartsCost = 0;
      if (playerInterface != null) {
         bool isDefinition = WeaponComponentManager.Instance.GetDefinitionByID(partId) != null;

         PlayerOwnershipData exchangingData = GetPlayerComponentExchange(playerInterface, partId, isDefinition);

         if (ReferenceEquals(exchangingData, null)) {
            // Do nothing
         } else {
            SharedWeaponPartSlot sharedWeaponPartSlot;
            if (isDefinition) {
               sharedWeaponPartSlot = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetDefinitionAtIndex(exchangingData.SharedListIndex);
            } else {
               sharedWeaponPartSlot = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetComponentAtIndex(exchangingData.SharedListIndex);
            }

            PartInstanceOwnershipData instanceOwnership = sharedWeaponPartSlot.OwnershipData[exchangingData.ComponentOwnershipDataIndex];

            if (!instanceOwnership.IsFree) {
               currentEquipedPartsCost = PriceDataManager.GetWeaponPriceDescriptorFor(sharedWeaponPartSlot.PartData.ID).LobbyPurchasePrice;
            }

         }
      }

      return PriceDataManager.GetWeaponPriceDescriptorFor(partId).LobbyPurchasePrice - currentEquipedPartsCost;
   }

   public PlayerOwnershipData GetPlayerComponentExchange(PlayerInterface playerInterface, string newPartID, bool isDefinition) {

      PlayerWeaponComponentManager playerManager = playerInterface.PlayerWeaponComponentManager;

      // If there's the part being a definition
      if (isDefinition) {

         WeaponDefinitionSlot definition = playerManager.WeaponDefinitionSlot;
         PlayerOwnershipData data = definition.OwnershipData;
         // If there's still a definition in there that is provided by sharedPool
         if (definition.WeaponDefinitionReference != null) {
            return data;
         }

         // If not, then we need to exchange the part for another in the pool
         int index = FindExchangeDefinitionIndex();
         if (index == -1) {
            return null;
         }
         return new PlayerOwnershipData(index, PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetDefinitionAtIndex(index).GetFirstFreeOwnershipDataIndex());


      } else {
         WeaponComponent component = WeaponComponentManager.Instance.GetComponentByID(newPartID);
         // Assumes FindSuitableWeaponComponentSlot never returns null; a null slot throws on the
         // next line.
         WeaponComponentSlot slot = playerManager.FindSuitableWeaponComponentSlot(component);

         PlayerOwnershipData data = slot.OwnershipData;
         // If there's a slot attributed by the system, returns
         if (slot.WeaponComponentReference != null) {
            return data;
         }

         // Seeks a component that can be substituted, from the pool
         int index = FindExchangeComponentIndexForType(component.Type);
         if (index == -1) {
            return null;
         }
         return new PlayerOwnershipData(index, PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetComponentAtIndex(index).GetFirstFreeOwnershipDataIndex());
      }
   }
   #endregion


   #region Conjugation Parts Handling

   /// <summary>
   /// Attempts to find another instead of the definition that was just added, to substitute the one on the player's ownership,
   /// obviously already consumed with the addition of the given definition index
   /// </summary>
   /// <returns></returns>
   private int FindExchangeDefinitionIndex() {
      SharedPlayerWeaponComponentManager shared = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager;
      for (int i = 0; i < shared.WeaponDefinitionList.Count; i++) {
         // The first definition with an unowned instance is used, whatever its order in the list.
         if (shared.WeaponDefinitionList[i].HasUnownedInstances) {
            return i;
         }
      }

      return -1;
   }

   /// <summary>
   /// Attempts to find another instead of the component that was added, specific on the slot of the given component type. 
   /// it must be substituted by the player's ownership.
   /// </summary>
   /// <param name="slot"></param>
   /// <returns></returns>
   private int FindExchangeComponentIndexForType(WeaponComponentType slot) {
      SharedPlayerWeaponComponentManager shared = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager;
      for (int i = 0; i < shared.WeaponComponentList.Count; i++) {
         // The first component of the given type with an unowned instance is used.
         if (shared.WeaponComponentList[i].ComponentReference.Type == slot && shared.WeaponComponentList[i].HasUnownedInstances) {
            return i;
         }
      }

      return -1;
   }

   #endregion


   #region Receiving events
   private void OnWeaponDefinitionReplaced(WeaponDefinition arg1, WeaponDefinitionInstance arg2) {
      RefreshLobbyStateItems();
   }

   private void OnWeaponDefinitionRemoved(WeaponDefinition obj) {
      RefreshLobbyStateItems();
   }

   private void OnWeaponDefinitionAdded(WeaponDefinitionInstance obj) {
      RefreshLobbyStateItems();
   }

   private void OnWeaponComponentAddedListener(int arg1, WeaponComponentInstance arg2) {
      RefreshLobbyStateItems();
   }

   private void OnWeaponComponentRemovedListener(int arg1, WeaponComponent arg2) {
      RefreshLobbyStateItems();
   }

   private void OnWeaponComponentReplacedListener(int arg1, WeaponComponent arg2, WeaponComponentInstance arg3) {
      RefreshLobbyStateItems();
   }
   public void OnWeaponPartAddedListener(BaseWeaponPart bwp, PlayerOwnershipData pod) {
      RefreshLobbyStateItems();
   }

   /// <summary>
   /// Only items whose part ID matches the researched part are refreshed; the isResearch flag is
   /// ignored.
   /// </summary>
   private void OnWeaponResearchedListener(string obj, bool isResearch) {
      for (int i = 0; i < Items.Count; i++) {
         if (Items[i].WeaponPartID == obj) {
            Items[i].RefreshOnResearched();
         }
      }
   }
   #endregion
}
