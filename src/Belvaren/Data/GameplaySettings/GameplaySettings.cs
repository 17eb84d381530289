/*
 * Holds designer-tuned gameplay defaults in a ScriptableObject asset that Instance loads lazily
 * from Resources. RuntimeGameplaySettings copies its camera and display values when it resets.
 * GetEnemyModifier merges the co-op buff entries into one modifier, scaled by the number of active
 * players. GetAccuracy maps an angle and an accuracy value onto a spread angle.
 */
using StatSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Data.GameplaySettings
{
    [CreateAssetMenu(menuName = "Settings/GameplaySettings", fileName = "GameplaySettings")]
    public class GameplaySettings : ScriptableObject
    {
        private static GameplaySettings _instance;

		public static string ResourcePath = "GameplaySettings";

		/// <summary>
		/// Retries Resources.Load on every access while no asset is found and logs a warning each
		/// time, so callers must handle a null result.
		/// </summary>
		public static GameplaySettings Instance
		{
			get
			{
                if (_instance == null)
                {
                    LoadInstance();
                }

                if (_instance == null)
                {
                    Debug.LogWarning("Instance is null");
				}

				return _instance;
			}
		}

        public bool DebugLogAllInputs;

        public bool AllowAchievements = true;
        public bool IsSteamBuild;

        /// <summary>
        /// A serializable bundle of buffs; Apply adds each one to the entity in list order, tagged
        /// with the GameplaySettings cause.
        /// </summary>
        [Serializable]
        public class EntityStatModifier
        {
            public List<Buff> Stats = new List<StatSystem.Buff>();

            public void Apply(StatEntity sentity)
            {
                for (int i = 0; i < Stats.Count; i++)
                {
                    sentity.AddBuff(Stats[i], StatSystem.StatEntity.AddBuffCause.GameplaySettings);
                }
            }
        }

        /// <summary>
        /// Entries are cumulative rather than alternatives: entry k is included once at least k + 2
        /// players are active.
        /// </summary>
        public List<EntityStatModifier> CoopEnemyBuffs = new List<EntityStatModifier>();

        private static void LoadInstance()
        {
            _instance = (GameplaySettings) Resources.Load(ResourcePath);
        }

        /// <summary>
        /// Returns null when there is no player manager, fewer than two active players or no
        /// entries. Otherwise it concatenates the buffs of the first (players - 1) entries, capped
        /// at the list length. With 3 players and 4 entries, entries 0 and 1 are merged into a new
        /// modifier, and the stored entries are left unchanged.
        /// </summary>
        public EntityStatModifier GetEnemyModifier()
        {
            if (PlayerReferenceManager.RawInstance == null || PlayerReferenceManager.Instance.ActivePlayerCount < 2 || CoopEnemyBuffs.Count == 0)
            {
                return null;
            }

            int appliedBoosts = Mathf.Max(0, Mathf.Min(CoopEnemyBuffs.Count, PlayerReferenceManager.Instance.ActivePlayerCount - 1));

            EntityStatModifier stats = new EntityStatModifier();

            for (int i = 0; i < appliedBoosts; i++)
            {
                stats.Stats.AddRange(CoopEnemyBuffs[i].Stats);
            }

            return stats;
        }

        [SerializeField] private KeyboardAndMouseSettings _keyboardAndMouse;
        public KeyboardAndMouseSettings KeyboardAndMouse
        {
            get { return _keyboardAndMouse; }
        }

        [Header("Default gameplay settings")]
        public PlayerData.PlayerGameplaySettings DefaultPlayerGameplaySettings = new PlayerData.PlayerGameplaySettings();

        public float CameraAimFocusScale = 1.0f;

        public float CameraShakeScale = 1.0f;

        public bool ResetControlsOnboardingInMenu = true;

        public bool ShowPlayerWidgetNumberName = true;

        public bool ShowPickupTextEffects = true;

        public bool ShowGameplayUI = true;

        public bool InvokeInvulnerableOverrideEvent = true;

        [Header("Extra Stat Settings")]
        public float AccuracyCurveScale = 60;
        public float MaxUnaccurateAngle = 120;

        /// <summary>
        /// Positive angles shrink by (1 - accuracy) and are clamped to 0..MaxUnaccurateAngle: angle
        /// 100 with accuracy 0.25 gives 75, and angle 200 with accuracy 0 gives 120. Zero or
        /// negative angles instead subtract AccuracyCurveScale * accuracy without clamping, so
        /// angle 0 with accuracy 0.5 gives -30.
        /// </summary>
        public float GetAccuracy(float angle, float accuracy)
        {
            float unaccurateAngle = AccuracyCurveScale * accuracy;

            if (angle <= 0)
            {
                return angle - unaccurateAngle;
            }
            else
            {
                return Mathf.Clamp(angle * (1 - accuracy), 0, MaxUnaccurateAngle);
            }
        }

        [Header("Gameplay Settings")]
        public Vector2 CameraAimFocusMinMax = new Vector2(0, 6);
        /// <summary>
        /// RuntimeGameplaySettings maps its normalized shake value onto this range, so 0.5 becomes
        /// 0.1 + 0.5 * 1.9 = 1.05.
        /// </summary>
        public Vector2 CameraShakeMinMax = new Vector2(0.1f, 2f);

        [Header ("Mouse Cursor Settings")]
        public bool ForceMouseCursorWithNoKeyboardPlayers;

        [Header("Passive Abilities")]
        public int MaxPassiveAbilityCount = 7;

        public string RunGlobalStringRevealAll = "RevealAll";

        [Header("Dev ops")]
        public bool UsePassword = true;
        public List<KeyCode> PasswordList = new List<KeyCode> { KeyCode.P, KeyCode.A, KeyCode.S, KeyCode.S, KeyCode.W, KeyCode.O, KeyCode.R, KeyCode.D };
    }
}
