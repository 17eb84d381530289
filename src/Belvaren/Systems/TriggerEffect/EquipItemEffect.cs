/*
 * Equips ItemToEquip on the player whose object triggers the effect, and fills the icon and header
 * from the item data. Setup happens once: either through an outside call to Initialize, or on the
 * first spawn from ItemToEquip. The flag survives despawn, so a respawned copy keeps its setup.
 */
using UnityEngine;
using Belvaren.Systems.TriggerEffect;

namespace Belvaren.Systems.TriggerEffect
{
    public class EquipItemEffect : AbstractEffect
    {
        public EquippableItem ItemToEquip;
        public InteractableUIPartLoader InteractableUIPartLoader;

        public SpriteRenderer IconSpriteRenderer;

        private bool isInitialized; // useful when UIAnimPool despawns UI and respawns again

        protected override void OnSpawnEnable()
        {
            base.OnSpawnEnable();

            // Skipped when Initialize was called before the first spawn, so the icon and text
            // supplied from outside are kept.
            if (!isInitialized)
            {
                SelfInitialize();
            }
        }

        private void SelfInitialize()
        {
            if (ItemToEquip != null)
            {
                Initialize(ItemToEquip.Data.ItemSprite, ItemToEquip.Data.DisplayName);
            }
            else
            {
                Debug.LogError("Error: EquipItemEffect-SelfInitialize-Item To Equip is null. Did you drag the prefab into the scene while playing?", this.gameObject);
            }
        }

        public void Initialize(Sprite icon, string displayText)
        {
            // Prevents the header listener from being added twice.
            if(isInitialized)
                return;

            isInitialized = true;

            if (IconSpriteRenderer != null)
            {
                IconSpriteRenderer.sprite = icon;
            }

            if (InteractableUIPartLoader != null)
            {
                // The text is captured in the closure and applied when the loader first gains
                // focus.
                InteractableUIPartLoader.OnFirstFocusEvent.AddListener(() =>
                {
                    InteractableUIPartLoader.GetInteractableUIPartDisplay().SetHeader(displayText);
                });
            }
        }

        public override void Trigger(GameObject otherGameObject)
        {
            // The triggering object must have a PlayerInterface among its parents; the null check
            // covers only a missing ItemManager.
            PlayerItemManager itemManager = otherGameObject.GetComponentInParent<PlayerInterface>().ItemManager;
            if (itemManager != null)
            {
                itemManager.EquipItem(ItemToEquip);
            }
        }
    }
}
