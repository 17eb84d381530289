/*
 * Equips a weapon definition or weapon component, chosen by ID, on the player that triggers it,
 * and spawns floating "Equipped <name>" text coloured by kind. On enable it sets itself up once
 * from its serialized ID. Setup loads the icon, name and description from WeaponComponentManager
 * and registers a first-focus listener that fills the UI header and description. UpdateDisplay
 * then reads research progress to choose which of the New, Normal or Infinite object sets is
 * active, and records _isNew. While UseHiddenInfoDisplay is on, _isNew makes both text getters
 * return HiddenText, so the texts must be stored before UpdateDisplay refreshes any visible UI.
 */
using System.Collections.Generic;
using System.Text;
using Belvaren.Systems;
using Belvaren.Systems.TriggerEffect;
using UnityEngine;

public class EquipWeaponComponentEffect : AbstractEffect
{
    [Header("Display")]
    public InteractableUIPartLoader InteractableUIPartLoader;
    public SpriteRenderer IconSpriteRenderer;
    [Header("Conditional Tracking Display")]
    public bool UseHiddenInfoDisplay = false;
    /// <summary>
    /// Set by InitializeWeaponPartData; once true, OnEachEnable no longer sets up from the
    /// serialized fields.
    /// </summary>
    protected bool _isInitialized;

    [Header("Data")]
    public bool IsWeaponDefinition = true;
    public string WeaponPartID = string.Empty;
    
    public string HiddenText = "???";
    public List<GameObject> NewPartObjects = new List<GameObject>();
    public List<GameObject> NormalPartObjects = new List<GameObject>();
    public List<GameObject> InfinitePartObjects = new List<GameObject>();

    protected StringBuilder _builder;

    protected string _displayText = string.Empty;
    protected string _displayDescription = string.Empty;
    protected bool _isNew;

    protected override void OnEachEnable()
    {
        base.OnEachEnable();
        
        // An empty WeaponPartID leaves the flag false, so each later enable tries again.
        if (!_isInitialized)
        {
            InitializeWeaponPartData(IsWeaponDefinition, WeaponPartID);
        }
    }
    
    public void InitializeWeaponPartData(bool isWeaponDefinition, string weaponPartID, bool forceSetup = false)
    {
        // Returns before the flag is set, so nothing changes and setup can still happen later.
        if (string.IsNullOrEmpty(weaponPartID)) return;
        // forceSetup lets a caller load a different ID; each such call registers one more
        // first-focus listener.
        if (!forceSetup && _isInitialized) return;
        
        _isInitialized = true;

        this.IsWeaponDefinition = isWeaponDefinition;
        this.WeaponPartID = weaponPartID;

        string displayName = string.Empty;
        string displayDescription = string.Empty;
        // If the lookup finds nothing, the icon keeps its current sprite and both texts become
        // empty.
        if (this.IsWeaponDefinition)
        {
            WeaponDefinition def = WeaponComponentManager.Instance.GetDefinitionByID(WeaponPartID);
            if (def != null)
            {
                this.IconSpriteRenderer.sprite = def.DisplayIconSprite;
                displayName = def.DisplayName;
                displayDescription = def.DisplayDescription;
            }
        }
        else
        {
            WeaponComponent weaponComponent = WeaponComponentManager.Instance.GetComponentByID(WeaponPartID);
            if (weaponComponent != null)
            {
                this.IconSpriteRenderer.sprite = weaponComponent.DisplayIconSprite;
                displayName = weaponComponent.DisplayName;
                displayDescription = weaponComponent.DisplayDescription;
            }
        }

        this._displayText = displayName;
        this._displayDescription = displayDescription;

        if (InteractableUIPartLoader != null)
        {
            // The texts are read through the getters when focus happens, so the header reflects
            // _isNew at that moment rather than at setup.
            InteractableUIPartLoader.OnFirstFocusEvent.AddListener(()=>
            {
                InteractableUIPartLoader.GetInteractableUIPartDisplay().SetHeader(GetDisplayText());
                if (InteractableUIPartLoader.DefaultDisplayUIData.ShouldUseCustomDescription)
                {
                    InteractableUIPartLoader.GetInteractableUIPartDisplay().SetCustomDescription(GetDisplayDescriptionText());
                }
            });
        }
        
        // Runs last so the stored texts exist when UpdateDisplay sets _isNew and refreshes an
        // already focused UI.
        this.UpdateDisplay();
    }

    private string GetDisplayText()
    {
        // Hidden only while the part has no research points and is not researched, as decided in
        // UpdateDisplay.
        if (this.UseHiddenInfoDisplay && _isNew) return HiddenText;

        return _displayText;
    }

    private string GetDisplayDescriptionText()
    {
        if (this.UseHiddenInfoDisplay && _isNew) return HiddenText;

        return _displayDescription;
    }
    
    public override void Trigger(GameObject otherGameObject)
    {
        // The equip target is the PlayerInterface on the triggering object or one of its parents.
        PlayerInterface playerInterface = otherGameObject.GetComponentInParent<PlayerInterface>();
        PlayerWeaponComponentManager playerWeaponComponentManager = playerInterface.PlayerWeaponComponentManager;
        if (playerWeaponComponentManager != null)
        {
            playerWeaponComponentManager.Equip(IsWeaponDefinition, WeaponPartID);

            // One builder is kept per effect and cleared on each trigger rather than rebuilt.
            if (_builder == null)
            {
                _builder = new StringBuilder();
            }
            else
            {
                _builder.Remove(0, _builder.Length);
            }

            _builder.Append("Equipped ");
            _builder.Append(WeaponComponentManager.Instance.GetByID(WeaponPartID).DisplayName);

            // Definitions share one default colour; components use the colour for their component
            // type.
            Color color = IsWeaponDefinition ? WeaponComponentManager.Instance.DefaultWeaponDefinitionColor : WeaponComponentManager.Instance.GetColorForComponentType(WeaponComponentManager.Instance.GetComponentByID(WeaponPartID).Type);
            
            WorldSpaceFloatingTextManager.Instance.SpawnText(playerInterface.ObjectTransform, true, _builder.ToString(), color);
        }
        else
        {
            Debug.LogError("WeaponComponentManager not found on object \"" + otherGameObject.name + "\"", otherGameObject);
        }
    }
    
    public void UpdateDisplay()
    {
        // The progression table must hold an entry for this WeaponPartID.
        GlobalProgressionManager.WeaponPartProgressData progressData = AccountReferenceManager.Instance.GlobalProgressionManager.Data.WeaponProgressionData[this.WeaponPartID];
        int currentPoints = progressData.ResearchPoints;
        // Researched wins over points: 0 points and not researched gives 0, 5 points and not
        // researched gives 1, and researched gives 2 at any point count.
        int status = 1; // Normal part
        if (progressData.IsResearched) status = 2; // Infinite part
        else if (currentPoints == 0) status = 0; // New part
        _isNew = status == 0;
        // Each branch turns the other two sets off before turning its own set on.
        if (status == 0)
        {
            NormalPartObjects.GameObjectSetActive(false);
            InfinitePartObjects.GameObjectSetActive(false);
            NewPartObjects.GameObjectSetActive(true);
        }
        else if (status == 1)
        {
            InfinitePartObjects.GameObjectSetActive(false);
            NewPartObjects.GameObjectSetActive(false);
            NormalPartObjects.GameObjectSetActive(true);
        }
        else
        {
            NewPartObjects.GameObjectSetActive(false);
            NormalPartObjects.GameObjectSetActive(false);
            InfinitePartObjects.GameObjectSetActive(true);
        }
        
        // Update UI if firstfocus called
        if (InteractableUIPartLoader != null)
        {
            // Before first focus the UI is left alone; the listener added in
            // InitializeWeaponPartData fills it when focus happens.
            if (InteractableUIPartLoader.IsFirstFocusCalled)
            {
                InteractableUIPartLoader.GetInteractableUIPartDisplay().SetHeader(GetDisplayText());
                if (InteractableUIPartLoader.DefaultDisplayUIData.ShouldUseCustomDescription)
                {
                    InteractableUIPartLoader.GetInteractableUIPartDisplay().SetCustomDescription(GetDisplayDescriptionText());
                }
            }
        }
    }
}
