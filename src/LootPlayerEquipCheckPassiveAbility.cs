/*
 * Checks whether every active player owns a given passive ability, so LootClass can exclude that
 * ability from drops. While the game is loading it reads each player's saved ability IDs;
 * otherwise it asks each player's live PassiveAbilityController.
 */
using UnityEngine;
using Utilities;

[CreateAssetMenu(fileName = "LootPlayerEquipCheckPassiveAbility", menuName = "Data/Loot/LootPlayerEquipCheckPassiveAbility")]
public class LootPlayerEquipCheckPassiveAbility : LootPlayerEquipCheckAbstract
{
    public override bool IsEquippedOnAllPlayers(string id)
    {
        int playerCount = PlayerReferenceManager.Instance.GetActivePlayerCount();
        // No active players counts as not equipped, so nothing is excluded.
        if (playerCount == 0)
        {
            return false;
        }

        for (int i = 0; i < playerCount; i++)
        {
            if (!HasAbility(id, PlayerReferenceManager.Instance.GetActivePlayerDataAtIndex(i)))
            {
                return false;
            }
        }

        return true;
    }

    private bool HasAbility(string id, PlayerData data)
    {
        if (GameLogic.Instance.CurrentState is GameStateLoading)
        {
            PlayerInterface.PlayerEntitySave save = data.SessionData.Save;
            // A player without a save counts as lacking the ability.
            if (save == null) return false;

            return save.PassiveAbilityIDs.Contains(id);
        }
        else
        {
            PassiveAbilityController controller = data.SessionData.Interface.PassiveAbilityController;
            return controller.HasAbility(id);
        }
    }
}
