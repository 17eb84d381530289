/*
 * Sets up a buff pickup's look from its BuffPickupData and decides whether a stat entity can still
 * gain from the buff. Initialize runs on enable when InitializeOnEnable is set, and can also be
 * called directly. It copies the icon, despawn audio and color into the attached renderer and
 * effects. It also subscribes once to the UI loader's first-focus event, which later fills in the
 * header and optional description from the same data. CheckApplication is what the pickup puller
 * calls before it pulls toward a player.
 */
using UnityEngine;
using StatSystem;
using Belvaren.Systems.TriggerEffect;


namespace Belvaren.Systems.TriggerEffect {
    public class PickupBuffSetup : BuffStatEffect {
        [Header("Pickup Buff Setup")]
        public bool InitializeOnEnable = true;

        public SpriteRenderer IconSpriteRenderer;
        public AudioClipPlayDataEffect DespawnPlayData;
        public Color DefaultColor = Color.white;
        public ColorShiftControl ColorShiftControl;
        public SpawnEffect SpawnEffect;

        // optional behaviors 
        [Header("Optional - may be null")]
        public InteractableUIPartLoader InteractableUIPartLoader;
        private bool _didSubscribeToUIPartLoader = false;

        /// <summary>
        /// Returns false when the buff would be wasted. An instant buff on the current value is
        /// refused only when that one stat is already at max. Other buffs are refused only when
        /// every connected stat type is at max, and a stat type with no connected types always
        /// accepts. Example: two connected stats, one full and one not, leave allAtMax false, so
        /// true is returned.
        /// </summary>
        public bool CheckApplication(StatEntity entity) {
            if (BuffToApply.Data.ApplicationType == BuffApplicationType.Instant && BuffToApply.Data.TargetValue == BuffStatTargetValueType.CurrentValue) {
                NonConsumableStat stat = entity.GetStatOfType(BuffToApply.Data.StatType);
                return !stat.IsAtMaxValue();
            }

            StatTypeConsumabilityMap.StatTypeConsumabilityPair data = StatTypeConsumabilityMap.Instance.GetDataForType(BuffToApply.Data.StatType);
            if (data.ConnectedStatTypes.Count > 0) {
                bool allAtMax = true;
                foreach (StatType statType in data.ConnectedStatTypes) {
                    NonConsumableStat statInstance = entity.GetStatOfType(statType);
                    allAtMax &= statInstance.IsAtMaxValue();
                }
                return !allAtMax;
            }

            return true;
        }

        public override StatEntity.AddBuffCause BuffCause {
            get {
                return StatEntity.AddBuffCause.Pickup;
            }
        }

        private void OnEnable() {
            if (this.InitializeOnEnable) {
                this.Initialize();
            }
        }

        public void Initialize() {
            // BuffToApply must hold a BuffPickupData; the as-cast gives null for any other type,
            // and the member reads below need the data.
            BuffPickupData buffData = this.BuffToApply as BuffPickupData;

            if (IconSpriteRenderer != null) {
                IconSpriteRenderer.sprite = buffData.Icon;
            }
            // DespawnPlayData has no null check here, so it must be assigned on the prefab.
            this.DespawnPlayData.Data = buffData.DespawnPlayData;

            if (this.ColorShiftControl) {
                if (buffData.DoOverrideColor) {
                    this.ColorShiftControl.SetColor(buffData.OverrideColor);
                }
                else {
                    this.ColorShiftControl.SetColor(this.DefaultColor);
                }
            }
            else {
                Debug.LogWarning("No ColorShiftControl script!", this.gameObject);
            }

            // Both branches turn the custom color on, so the spawn effect always shows either the
            // data's override color or DefaultColor.
            if (SpawnEffect != null) {
                if (buffData.DoOverrideColor) {
                    this.SpawnEffect.UseCustomColor = true;
                    this.SpawnEffect.CustomColor = buffData.OverrideColor;
                }
                else {
                    this.SpawnEffect.UseCustomColor = true;
                    this.SpawnEffect.CustomColor = this.DefaultColor;
                }
            }

            // The flag stops repeated Initialize calls, such as one on every enable, from adding
            // the same listener again.
            if (this.InteractableUIPartLoader != null && !_didSubscribeToUIPartLoader) {
                this.InteractableUIPartLoader.OnFirstFocusEvent.AddListener(SetupInteractableUIHeader);
                _didSubscribeToUIPartLoader = true;
            }
        }

        /// <summary>
        /// Runs on the loader's first focus. The header always comes from the data's DisplayText,
        /// and the description is used only when the loader's display data asks for a custom one.
        /// </summary>
        private void SetupInteractableUIHeader() {
            this.InteractableUIPartLoader.GetInteractableUIPartDisplay().SetHeader(GetDisplayText());

            // custom description handling
            if (this.InteractableUIPartLoader.DefaultDisplayUIData.ShouldUseCustomDescription) {
                this.InteractableUIPartLoader.GetInteractableUIPartDisplay().SetCustomDescription(GetDisplayCustomDescription());
            }
        }

        private string GetDisplayText() {
            BuffPickupData buffData = this.BuffToApply as BuffPickupData;
            return buffData.Data.DisplayText;
        }
        private string GetDisplayCustomDescription() {
            BuffPickupData buffData = this.BuffToApply as BuffPickupData;
            return buffData.Data.DisplayDescription;
        }
    }
}
