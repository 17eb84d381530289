/*
 * Satisfied when a player equips a weapon part into the slot numbered WantedSlotID. By default,
 * equips count only in a gameplay scene outside the tutorial biome. The listener on the shared
 * weapon component manager is added at setup and removed at unsetup.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Achievements/ComponentEquipActivationConditionSO ", fileName = "ComponentEquipActivationConditionSO ")]
public class ComponentEquipActivationConditionSO : AbstractActivationConditionSO
{
    public int WantedSlotID = 0;

    [Header("Runtime")]
    public bool DidEquip = false;

    /// <summary>
    /// When true, equips made outside non-tutorial gameplay are ignored.
    /// </summary>
    public bool MustBeInNonTutorialGameplay = true;

    public ComponentEquipActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return DidEquip;
    }

    public override void CustomReset()
    {
        base.CustomReset();
        DidEquip = false;
    }

    public override void CustomSetup()
    {
        DidEquip = false;
        PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.OnPlayerEquippedWeaponPart.AddListener(OnPlayerEquippedWeaponPartListener);
    }

    private void OnPlayerEquippedWeaponPartListener(int playerID, int slotID)
    {
        // The playerID argument is never checked, so an equip by any player counts.
        if (slotID == WantedSlotID)
        {
            if (MustBeInNonTutorialGameplay)
            {
                // Both facts are read at the moment of the equip. An equip in the tutorial biome
                // or a non-gameplay scene returns early without touching the flag, so a later
                // equip can still satisfy.
                bool isGameplayNonTutorial = SceneDataManager.Instance.IsGameplayScene() && !GalaxyProgressRuntimeManager.Instance.IsInTutorialBiome;
                if (!isGameplayNonTutorial)
                {
                    return;
                }
            }

            DidEquip = true;
            Satisfy();
        }
    }

    public override void CustomUnsetup()
    {
        PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.OnPlayerEquippedWeaponPart.RemoveListener(OnPlayerEquippedWeaponPartListener);
    }
}
