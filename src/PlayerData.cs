using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One player's record, kept by PlayerReferenceManager: the id, the session data of the current
/// run and the player's gameplay settings. The gameplay settings of all players are kept here by
/// player id and saved together under PLAYER_GAMEPLAY_SETTINGS_KEY.
/// </summary>
public class PlayerData
{
	public enum PlayerState
	{
		Alive,
		Down,
		Dead,
		// An alive player is an active one.
		Active = Alive
	}

	/// <summary>
	/// The per-player options of the settings menu. Copies are taken before input-specific changes
	/// are applied, so the stored settings stay as the player chose them.
	/// </summary>
	[Serializable]
	public class PlayerGameplaySettings
	{
		public bool BoostToDirection = false;
		public bool UseCrosshairOnControllers = false;
		public bool ControllerVibration = true;
		public bool ShowAimingReticle = true;
		public bool AimAdjustInterpolation = false;
		public bool AutoShoot = false;
		public bool MovementSensitivity = true;
		public bool RotationSensitivity = true;

		public PlayerGameplaySettings()
		{
		}

		public PlayerGameplaySettings(PlayerGameplaySettings other)
		{
			CopyFrom(other);
		}

		public void CopyFrom(PlayerGameplaySettings other)
		{
			BoostToDirection = other.BoostToDirection;
			UseCrosshairOnControllers = other.UseCrosshairOnControllers;
			ControllerVibration = other.ControllerVibration;
			ShowAimingReticle = other.ShowAimingReticle;
			AimAdjustInterpolation = other.AimAdjustInterpolation;
			AutoShoot = other.AutoShoot;
			MovementSensitivity = other.MovementSensitivity;
			RotationSensitivity = other.RotationSensitivity;
		}
	}

	/// <summary>
	/// What belongs to the player for the current session: the chosen ship and pilot, the spawned
	/// interface and its UI, the life state and the revival timer.
	/// </summary>
	public class PlayerSessionData
	{
		public PlayerInterface Interface;
		public PlayerState State = PlayerState.Alive;
		public PlayerUIManager UIManager;
		public PlayerWidgetUIManager WidgetUIManager;
		public UIRevivalTimer RevivalTimerUI;
		public RevivalTimer Timer = new RevivalTimer();
		public PlayerInterface.PlayerEntitySave Save;
		public string PlayerShipDataID;
		public int PlayerShipSpriteIndex;
		public string PlayerAvatarDataID;
		public bool IsKeyboardPlayer;
		public int DeathCount;
	}

	private static Dictionary<int, PlayerGameplaySettings> _gameplaySettings;

	public readonly int PlayerID;
	public PlayerSessionData SessionData = new PlayerSessionData();
	public bool IsPlayerInputConnected;

	public PlayerData(int playerId)
	{
		PlayerID = playerId;
	}

	public PlayerGameplaySettings GameplaySettings
	{
		get { return LoadPlayerGameplaySettings(PlayerID); }
	}

	private static Dictionary<int, PlayerGameplaySettings> AllGameplaySettings
	{
		get
		{
			if (_gameplaySettings == null)
			{
				DictionaryExtension.SerializableKeyValuePair<int, PlayerGameplaySettings>[] saved;
				_gameplaySettings = new Dictionary<int, PlayerGameplaySettings>();
				if (SaveLoadManager.Load(SaveLoadDataManager.PLAYER_GAMEPLAY_SETTINGS_KEY, out saved, false))
				{
					for (int i = 0; i < saved.Length; i++)
					{
						_gameplaySettings[saved[i].Key] = saved[i].Value;
					}
				}
			}
			return _gameplaySettings;
		}
	}

	/// <summary>
	/// The stored settings of the player, created from the defaults of GameplaySettings the first
	/// time. Changes to the returned object are kept and saved by SaveGameplaySettings.
	/// </summary>
	public static PlayerGameplaySettings LoadPlayerGameplaySettings(int playerId)
	{
		PlayerGameplaySettings settings;
		if (!AllGameplaySettings.TryGetValue(playerId, out settings))
		{
			settings = new PlayerGameplaySettings(Belvaren.Data.GameplaySettings.GameplaySettings.Instance.DefaultPlayerGameplaySettings);
			AllGameplaySettings.Add(playerId, settings);
		}
		return settings;
	}

	public static void SaveGameplaySettings()
	{
		SaveLoadManager.Save(SaveLoadDataManager.PLAYER_GAMEPLAY_SETTINGS_KEY, AllGameplaySettings.ToArray());
	}

	/// <summary>
	/// Every player's settings go back to the defaults, in place, so settings already handed out
	/// show the reset.
	/// </summary>
	public static void ResetGameplaySettings()
	{
		foreach (PlayerGameplaySettings settings in AllGameplaySettings.Values)
		{
			settings.CopyFrom(Belvaren.Data.GameplaySettings.GameplaySettings.Instance.DefaultPlayerGameplaySettings);
		}
	}
}
