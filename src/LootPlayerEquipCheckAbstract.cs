/*
 * Base for assets that report whether an ID is equipped by every active player.
 */
using UnityEngine;
using Utilities;

public abstract class LootPlayerEquipCheckAbstract : ScriptableObject
{
    public abstract bool IsEquippedOnAllPlayers(string id);
}
