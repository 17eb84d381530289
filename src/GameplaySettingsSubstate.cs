/*
 * Settings page for gameplay options. It splits per-player settings, loaded from and saved through
 * PlayerData, from camera and display settings held in RuntimeGameplaySettings. Selecting a player
 * first applies and saves the player being left, then loads the chosen one into _settings, whose
 * setter redraws the controls. Toggle listeners write straight into the loaded settings object,
 * and sliders write straight into the runtime settings. Leaving the page applies and saves the
 * selected player's settings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameplaySettingsSubstate : BaseSettingsSubstate
{
	[Header("Gameplay Settings Substate Properties")]
	public Button ResetButton;
	public Slider ForwardCameraLook;
	public Slider CameraShakeSelector;

	public UIHorizontalSelector PlayerSelection;
	public UIHorizontalSelector ControllerVibration;
	public UIHorizontalSelector CustomBoostDirectionType;
	public UIHorizontalSelector ShowAimingReticule;
	public UIHorizontalSelector UseCrosshairOnControllers;
	public UIHorizontalSelector UseAimAdjustInterpolation;


	public UIHorizontalSelector ShowPlayerWidgetNumberNameSelector;

	private int _selectedPlayer;

	private PlayerData.PlayerGameplaySettings settings;
	/// <summary>
	/// Every assignment redraws the bound controls through RefreshUI.
	/// </summary>
	private PlayerData.PlayerGameplaySettings _settings
	{
		get { return settings; }
		set { settings = value; RefreshUI(); }
	}

	private bool _initialized;

	public override void OnStateStart(AbstractMachineState lastState)
	{
		base.OnStateStart(lastState);
		// Each start loads player 0. On later starts _settings is already set, so the previously
		// selected player is applied and saved first.
		PlayerSelectionListener(0);
		PlayerSelection.RawCurrentState = 0;

		// Listeners are added only once, because the page can start many times and a second
		// AddListener would make each handler run twice.
		if (!_initialized)
		{
			this._initialized = true;
			this.ResetButton.onClick.AddListener(OnResetButtonPressed);
			this.ForwardCameraLook.normalizedValue = RuntimeGameplaySettings.Instance.CameraAimFocusScaleNormalized;
			this.CameraShakeSelector.normalizedValue = RuntimeGameplaySettings.Instance.CameraShakeScaleNormalized;
			this.CameraShakeSelector.onValueChanged.AddListener(CameraShakeChangedListener);


			PlayerSelection.OnStateChange.AddListener(PlayerSelectionListener);
			ControllerVibration.OnStateChange.AddListener(ControllerVibrationListener);
			CustomBoostDirectionType.OnStateChange.AddListener(CustomBoostDirectionTypeListener);
			ShowAimingReticule.OnStateChange.AddListener(ShowAimingReticuleListener);
			UseCrosshairOnControllers.OnStateChange.AddListener(UseCrosshairOnControllersListener);
			UseAimAdjustInterpolation.OnStateChange.AddListener(UseAimAdjustInterpolationListener);
			ForwardCameraLook.onValueChanged.AddListener(ForwardCameraLookListener);

			
			ShowPlayerWidgetNumberNameSelector.OnStateChange.AddListener(ShowPlayerWidgetNumberNameSelectorChangedListener);
		}
	}


	public void RefreshUI()
	{
		// The selectors use index 0 for true and 1 for false.
		CustomBoostDirectionType.RawCurrentState = _settings.BoostToDirection ? 0 : 1;
		ShowAimingReticule.RawCurrentState = _settings.ShowAimingReticle ? 0 : 1;
		UseCrosshairOnControllers.RawCurrentState = _settings.UseCrosshairOnControllers ? 0 : 1;
		UseAimAdjustInterpolation.RawCurrentState = _settings.AimAdjustInterpolation ? 0 : 1;
		ForwardCameraLook.normalizedValue = RuntimeGameplaySettings.Instance.CameraAimFocusScaleNormalized;
		CameraShakeSelector.normalizedValue = RuntimeGameplaySettings.Instance.CameraShakeScaleNormalized;
	}

	public override void OnStateEnd(AbstractMachineState nextState)
	{
		base.OnStateEnd(nextState);
		// Applies and saves even when nothing was edited.
		PlayerReferenceManager.Instance.ApplyPlayerGameplaySettings(_selectedPlayer);
		PlayerData.SaveGameplaySettings();
	}



	private void OnResetButtonPressed()
	{
		// Resets the stored per-player settings and the runtime settings, then redraws the
		// controls.
		PlayerData.ResetGameplaySettings();
		RuntimeGameplaySettings.Instance.Reset();
		RefreshUI();
	}

	private void CameraShakeChangedListener(float state)
	{
		// Reads the slider's normalized value instead of the argument, so the stored value stays
		// in 0 to 1 whatever the slider's range is.
		RuntimeGameplaySettings.Instance.SetCameraShakeScaleNormalized(CameraShakeSelector.normalizedValue);
	}

	public void ForwardCameraLookListener(float value)
	{
		RuntimeGameplaySettings.Instance.SetCameraAimFocusScaleNormalized(ForwardCameraLook.normalizedValue);
	}


	private void ShowPlayerWidgetNumberNameSelectorChangedListener(int state)
	{
		// State 0 shows the number and name; any other state hides them.
		RuntimeGameplaySettings.Instance.ShowPlayerWidgetNumberName = state == 0 ? true : false;
	}

	public void PlayerSelectionListener(int state)
	{
        // _settings is null only before the first selection. After that the player being left is
        // applied and saved: going from player 0 to 2 saves player 0, then loads player 2.
        if (_settings != null)
        {
            PlayerReferenceManager.Instance.ApplyPlayerGameplaySettings(_selectedPlayer);
            PlayerData.SaveGameplaySettings();
        }
		_selectedPlayer = state;
        _settings = PlayerData.LoadPlayerGameplaySettings(_selectedPlayer);

		// Controller vibration is set only here, not in RefreshUI.
		ControllerVibration.RawCurrentState = _settings.ControllerVibration ? 0 : 1;
		CustomBoostDirectionType.RawCurrentState = _settings.BoostToDirection ? 0 : 1;
	}

	public void ControllerVibrationListener(int state)
	{
		_settings.ControllerVibration = state == 0 ? true : false;
	}

	public void CustomBoostDirectionTypeListener(int state)
	{
		_settings.BoostToDirection = state == 0 ? true : false;
	}

	public void ShowAimingReticuleListener(int state)
	{
		_settings.ShowAimingReticle = state == 0 ? true : false;
	}

	public void UseCrosshairOnControllersListener(int state)
	{
		_settings.UseCrosshairOnControllers = state == 0 ? true : false;
	}

	public void UseAimAdjustInterpolationListener(int state)
	{
		_settings.AimAdjustInterpolation = state == 0 ? true : false;
	}

	public void MovementSensitivityListener(int state)
	{
		_settings.MovementSensitivity = state == 0 ? true : false;
	}

	public void RotationSensitivityListener(int state)
	{
		_settings.RotationSensitivity = state == 0 ? true : false;
	}

	public override void OnBack()
	{
	}
}
