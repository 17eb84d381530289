/*
 * Pickup that gives a player a passive ability. Initialize runs only when called from outside,
 * after PassiveAbilityID is set. It looks up the ability's reference data and applies its icon,
 * despawn audio and color to the attached visuals, and subscribes once to the UI loader's
 * first-focus event, which fills the header and description. When an object under a
 * PlayerInterface triggers it, an instance for the same ID is fetched and offered to the player's
 * controller. On success the ability is added and EventOnAdd is raised; on refusal a floating text
 * with the reason is shown and the failure audio plays.
 */
using UnityEngine;
using Belvaren.Systems.TriggerEffect;
using Belvaren.Systems;
using UnityEngine.Events;


public class PickupPassiveAbilitySetup : Belvaren.Systems.TriggerEffect.AbstractEffect {
    /// <summary>
    /// PassiveAbilityID is read by both Initialize and Trigger, so it must be set before either
    /// runs.
    /// </summary>
    [Header("Set-up data in instantiation")]
    public string PassiveAbilityID;
    [Header("Set At Runtime")]
    public AbstractPassiveAbility PassiveAbilityDataReference;

    [Header("Display reference")]
    public SpriteRenderer SpriteIcon;
    public AudioClipPlayData DefaultDespawnACPD;
    public AudioClipPlayDataEffect DespawnPlayData;

    public AudioClipPlayDataEffect AudioOnPickupFail;

    [Header("Display colors")]
    public Color DefaultColor = Color.white;
    public ColorShiftControl ColorShiftControl;
    public SpawnEffect SpawnEffect;

    // optional behaviors 
    [Header("Optional - may be null")]
    public InteractableUIPartLoader InteractableUIPartLoader;
    private bool _didSubscribeToUIPartLoader = false;

    [Header("FloatingText - FIND A BETTER PLACE FOR THIS")]
    public string FloatingTextOnPickupFail_Maximum = "Already on max abilities";
    public string FloatingTextOnPickupFail_AlreadyEquipped = "Already equipped";
    /// <summary>
    /// Raised only after an ability has been added.
    /// </summary>
    public UnityEvent EventOnAdd = new UnityEvent();

    #region Instantiation
    public void Initialize() {
        // This reference supplies only display data; Trigger asks GetInstanceByID for the ability
        // that is actually added.
        this.PassiveAbilityDataReference = PassiveAbilityDataManager.Instance.GetPrefabByID(this.PassiveAbilityID);

        if (this.SpriteIcon != null) {
            this.SpriteIcon.sprite = this.PassiveAbilityDataReference.Icon;
        }
        else {
            Debug.LogWarning("SpriteIcon reference is null!", this.gameObject);
        }

        // Abilities without their own despawn audio fall back to DefaultDespawnACPD.
        AudioClipPlayData despawnClip = this.PassiveAbilityDataReference.DespawnAudioPlayData;
        if (despawnClip != null) {
            this.DespawnPlayData.Data = despawnClip;
        }
        else {
            this.DespawnPlayData.Data = this.DefaultDespawnACPD;
        }

        if (this.ColorShiftControl) {
            if (PassiveAbilityDataReference.DoOverrideColor) {
                this.ColorShiftControl.SetColor(PassiveAbilityDataReference.OverrideColor);
            }
            else {
                this.ColorShiftControl.SetColor(this.DefaultColor);
            }
        }
        else {
            Debug.LogWarning("No ColorShiftControl script!", this.gameObject);
        }

        // Both branches turn the custom color on, so the spawn effect shows either the override
        // color or DefaultColor.
        if (SpawnEffect != null) {
            if (PassiveAbilityDataReference.DoOverrideColor) {
                this.SpawnEffect.UseCustomColor = true;
                this.SpawnEffect.CustomColor = PassiveAbilityDataReference.OverrideColor;
            }
            else {
                this.SpawnEffect.UseCustomColor = true;
                this.SpawnEffect.CustomColor = this.DefaultColor;
            }
        }

        // The flag keeps repeated Initialize calls from adding the same listener again.
        if (this.InteractableUIPartLoader != null && !_didSubscribeToUIPartLoader) {
            this.InteractableUIPartLoader.OnFirstFocusEvent.AddListener(SetupInteractableUIHeader);
            _didSubscribeToUIPartLoader = true;
        }
    }
    private void SetupInteractableUIHeader() {
        this.InteractableUIPartLoader.GetInteractableUIPartDisplay().SetHeader(GetDisplayText());

        // custom description handling
        if (this.InteractableUIPartLoader.DefaultDisplayUIData.ShouldUseCustomDescription) {
            this.InteractableUIPartLoader.GetInteractableUIPartDisplay().SetCustomDescription(GetDisplayCustomDescription());
        }
    }
    private string GetDisplayText() {
        return this.PassiveAbilityDataReference.DisplayName;
    }
    private string GetDisplayCustomDescription() {
        return this.PassiveAbilityDataReference.DisplayDescription;
    }
    #endregion
    /// <summary>
    /// Objects with no PlayerInterface above them are ignored.
    /// </summary>
    public override void Trigger(GameObject gameObject) {
        PlayerInterface player = gameObject.GetComponentInParent<PlayerInterface>();
        if (player != null) {
            AbstractPassiveAbility passiveAbilityInstance = PassiveAbilityDataManager.Instance.GetInstanceByID(this.PassiveAbilityID);
            // The ability is added only when the controller answers Yes.
            CanAddPassiveAbilityResultType reason = player.PassiveAbilityController.CanAddAbility(passiveAbilityInstance);

            if (reason == CanAddPassiveAbilityResultType.Yes) {
                player.PassiveAbilityController.AddAbility(passiveAbilityInstance);
                this.EventOnAdd.Invoke();
            }
            else {
                // failed floating text
                string floatingText = null;
                if (reason == CanAddPassiveAbilityResultType.No_Maximum) {
                    floatingText = this.FloatingTextOnPickupFail_Maximum;
                }
                else if (reason == CanAddPassiveAbilityResultType.No_AlreadyEquipped) {
                    floatingText = this.FloatingTextOnPickupFail_AlreadyEquipped;
                }
                // A refusal other than No_Maximum or No_AlreadyEquipped leaves the text null, yet
                // the text call and the failure audio still run.
                WorldSpaceFloatingTextManager.Instance.SpawnText(player.ObjectTransform, true, floatingText);
                this.AudioOnPickupFail.TriggerWithSelf();
            }
        }
    }
}
