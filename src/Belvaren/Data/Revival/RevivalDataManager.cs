/*
 * Holds the revival settings asset, loaded once from Resources, and applies the two halves of a
 * revive to a player. ApplyRevivalChanges runs when a player goes down: it strips and re-equips
 * items, clears buffs, resets passive abilities, starts the session timer with a pooled countdown
 * widget and counts the death. ApplyRespawnEffect runs when the player comes back: it sets the
 * revived player's health, taking part of it from any helpers, then adds the revive buffs and
 * spawns the revive effect. LetOnePlayerRevive combines a fixed override with tutorial-biome and
 * lobby-scene state.
 */
using System;
using System.Collections.Generic;
using StatSystem;
using UnityEngine;
using Utilities;

namespace Belvaren.Data.Revival {
    [CreateAssetMenu(menuName = "Manager/RevivalDataManager", fileName = "RevivalDataManager")]
    public class RevivalDataManager : ScriptableObject
    {
        public static string ResourcePath = "RevivalDataManager";
        private static RevivalDataManager _instance;
        /// <summary>
        /// Loads lazily on first access; if the asset is missing from Resources it logs a warning
        /// on every access and returns null.
        /// </summary>
        public static RevivalDataManager Instance {
            get {
                if (_instance == null)
                    LoadInstance();
                if (_instance == null)
                    Debug.LogWarning("Instance is null");
                return _instance;
            }
        }

        public bool ReviveOnNewGalaxy;

        public bool UseRevival;

        [Header("Passive ability handling")]
        public bool KeepPassiveAbilitiesOnRevival = false;

        [Header("Buff on revive")]
        public Buff[] ReviveBuffs;

        [Header("Revival time")]
        public float InputTimeToRevive = 4f;
        public float ReviveFallingSpeedWhileNotInteracting = 1f;

        /// <summary>
        /// When false, ApplyRevivalChanges replaces the passed revival time with -1, which hides
        /// the countdown in UIRevivalTimer.
        /// </summary>
        public bool UseRevivalTime = false;
        public bool OverrideLetOnePlayerRevive = false;
        public float LetOnePlayerReviveTime = 50f;

        public bool UseMaxDeathCount = false;
        public int MaxDeathCount = 3;
        public float[] RevivalTimesPerDeathCount;

        /// <summary>
        /// Let one player revive - Tutorial or Lobby
        /// </summary>
        public bool LetOnePlayerRevive {
            get {
                // True if any one of the three holds: the override flag, the tutorial biome or the
                // lobby scene.
                return OverrideLetOnePlayerRevive || GalaxyProgressRuntimeManager.Instance.IsInTutorialBiome || SceneDataManager.Instance.IsLobbyScene();
            }
        }             

        [Header("Visuals")]
        public UIRevivalTimer RevivalTimerPrefab;

        public GameObject PlayerReviveEffect;
        public GameObject PlayerDeadEffect;
        public GameObject PlayerDownEffect;

        [Header("Death Timing")]
        public int PlayerDeadTransitionTime = 3;

        public SafeEvent<PlayerData> OnReviveTimerDone = new SafeEvent<PlayerData>(); 

        /// <summary>
        /// Forces the Resources load early, so the first Instance access does not load it.
        /// </summary>
        public static void PreloadInstance() {
            LoadInstance();
        }

        private static void LoadInstance() {
            // The null check keeps an already loaded instance from being replaced.
            if (_instance == null) {
                _instance = (RevivalDataManager)Resources.Load(ResourcePath);
            }
        }

        /// <summary>
        /// Returns the spawned timer widget, or null when RevivalTimerPrefab is unset; DeathCount
        /// is incremented in both cases.
        /// </summary>
        public UIRevivalTimer ApplyRevivalChanges(PlayerData playerData, Action onTimerDone, float revivalTime) {
            if (!UseRevivalTime)
                revivalTime = -1;

            PlayerInterface pi = playerData.SessionData.Interface;

            //Remove and reequip weapon parts to reset mods
            pi.ItemManager.SpawnOnUnequip = false;
            // SpawnOnUnequip is off only for this call and is set back to true right after, so it
            // stays true between revivals.
            List<EquippableItem> cachedItems = pi.ItemManager.UnequipAllItems();
            pi.ItemManager.SpawnOnUnequip = true;

            //Remove buffs
            pi.PlayerEntity.RemoveAllBuffs();

            //Reequip items again
            for (int i = 0; i < cachedItems.Count; i++) {
                // Buffs were cleared before this loop, so the items go back onto an entity that
                // holds no buffs.
                pi.ItemManager.EquipItem(cachedItems[i]);
            }

            //Deactivate passive ability items
            pi.PassiveAbilityController.ResetAbilities();

            //Set check timer
            UIRevivalTimer timer = null;
            if (RevivalTimerPrefab != null) {
                timer = Pool.Instance.Spawn(RevivalTimerPrefab.transform, pi.Position, Quaternion.identity, null).GetComponent<UIRevivalTimer>();
                timer.SetMaxValue(revivalTime);

                // Listeners are added on each call to the session timer, so the widget follows the
                // timer's updates and onTimerDone runs when it ends.
                playerData.SessionData.Timer.OnUpdate.AddListener(timer.UpdateTimer);
                playerData.SessionData.Timer.OnDone.AddListener(onTimerDone);
                playerData.SessionData.Timer.StartTimer(PlayerReferenceManager.Instance, revivalTime);
            } else {
                Debug.LogError("RevivalTimerPrefab is null!", this);
            }

            playerData.SessionData.DeathCount++;

            return timer;
        }

        /// <summary>
        /// With helpers, the revived player gets health in proportion to the weakest helper: with
        /// helpers at 60 and 90, the minimum is 60, each gives 60 / 3 = 20, so the revived player
        /// ends at 40 and the helpers at 40 and 70.
        /// </summary>
        public void ApplyRespawnEffect(PlayerInterface playerInterface, params PlayerInterface[] revivingPlayers) {
            float healthToChangeTo = float.MaxValue;
            // With no helpers, the down player's health is set to the stat's MaxValue.
            if (revivingPlayers == null || revivingPlayers.Length == 0) {
                Debug.LogWarning("Applying revival without revivingPlayer - reviving down player with half of max health");

                ConsumableStat healthStat = (ConsumableStat) playerInterface.PlayerEntity.GetStatOfType(StatType.Health);
                healthToChangeTo = healthStat.MaxValue;
            } else {
                float currentHealth = float.MaxValue;
                for (int i = 0; i < revivingPlayers.Length; i++) {
                    PlayerInterface revivingPlayer = revivingPlayers[i];
                    ConsumableStat revivingHealthStat = (ConsumableStat)revivingPlayer.PlayerEntity.GetStatOfType(StatType.Health);
                    // Only the lowest current health among the helpers is used, so one weak helper
                    // limits how much the revived player gets.
                    currentHealth = Mathf.Min(currentHealth, revivingHealthStat.CurrentValue);
                }

                float healthStolen = currentHealth / (revivingPlayers.Length + 1);
                healthToChangeTo = revivingPlayers.Length * healthStolen;

                for (int i = 0; i < revivingPlayers.Length; i++) {
                    PlayerInterface revivingPlayer = revivingPlayers[i];
                    ConsumableStat revivingHealthStat = (ConsumableStat)revivingPlayer.PlayerEntity.GetStatOfType(StatType.Health);
                    // A helper is never left below 1 health by the transfer.
                    revivingHealthStat.CurrentValue = Mathf.Max(1f, revivingHealthStat.CurrentValue - healthStolen);
                }

                Debug.LogWarning("Reviving - setting revivingPlayer health by healthStat.CurrentValue - see TODO");
            }

            //Change revived player health
            ConsumableStat healthStatDown = (ConsumableStat)playerInterface.PlayerEntity.GetStatOfType(StatType.Health);
            healthStatDown.CurrentValue = healthToChangeTo;

            //Add buffs (temporary or not)
            if (ReviveBuffs != null) {
                for (int i = 0; i < ReviveBuffs.Length; i++) {
                    playerInterface.PlayerEntity.AddBuff(ReviveBuffs[i], StatEntity.AddBuffCause.Revival);
                }
            }

            //Spawn respawn effect
            Pool.Instance.Spawn(PlayerReviveEffect.transform, playerInterface.Position, Quaternion.identity, null);
        }
    }
}
