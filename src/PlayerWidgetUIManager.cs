/*
 * Drives a floating per-player widget with radial health and shield sliders, an invulnerable tint
 * and an optional "P" number label. Setup subscribes to the entity's stats, pushes initial values
 * and enables the canvas. Each LateUpdate then moves the widget to the player's interface
 * position. Unsetup removes the listeners, hides the canvas and clears the player data, which
 * stops the following. The label's visibility also follows a global setting, subscribed while the
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using StatSystem;
using System.Collections.Generic;

public class PlayerWidgetUIManager : MonoBehaviour
{
    private PlayerData _playerData;

    private Transform _myTransform;

    public Canvas MainCanvas;
    public UIRadialSlider HealthDisplaySlider;
    public UIRadialSlider ShieldDisplaySlider;

    [Header("Player number")]
    public Canvas PlayerNumberCanvasRoot;
    public Text PlayerText;

    public List<UIColorOverride> InvulnerableColorOverrides = new List<UIColorOverride>();
    public List<Graphic> GraphicsForPlayerColor = new List<Graphic>();

    private void OnEnable()
    {
        // Paired with OnDisable, so the settings event never holds a listener for a disabled
        // widget.
        RuntimeGameplaySettings.Instance.OnShowPlayerWidgetNumberNameChanged.AddListener(OnShowPlayerWidgetChangedListener);
    }

    private void OnDisable()
    {
        RuntimeGameplaySettings.Instance.OnShowPlayerWidgetNumberNameChanged.RemoveListener(OnShowPlayerWidgetChangedListener);
    }

    private void OnShowPlayerWidgetChangedListener(bool visible)
    {
        // The label canvas is optional; a missing reference is skipped silently.
        if (PlayerNumberCanvasRoot)
        {
            PlayerNumberCanvasRoot.enabled = visible;
        }
    }

    public void Setup(PlayerData playerData, PlayerEntity playerEntity)
    {
        if (PlayerNumberCanvasRoot)
        {
            // Sets the label's visibility from the current setting, since the change event only
            // reports later toggles.
            PlayerNumberCanvasRoot.enabled = RuntimeGameplaySettings.Instance.ShowPlayerWidgetNumberName;
        }

        // The player tint is applied only when that global switch is on; otherwise the graphics
        // keep their authored colours.
        if (ShipDataManager.Instance.UsePlayerColorsForWidgetPlayerNumberLabel)
        {
            Color color = ShipDataManager.Instance.ShipTrailColors[playerData.PlayerID];

            for (int i = 0; i < GraphicsForPlayerColor.Count; i++)
            {
                GraphicsForPlayerColor[i].color = color;
            }
        }

        if (PlayerText)
        {
            // The label is one-based, e.g. PlayerID 0 shows "P1".
            PlayerText.text = "P" + (playerData.PlayerID + 1).ToString();
        }

        _myTransform = transform;

        _playerData = playerData;

        ConsumableStat healthStat = (ConsumableStat)playerEntity.GetStatOfType(StatType.Health);
        healthStat.OnFinalValueChanged.AddListener(OnFinalValueChangedListener);
        healthStat.OnCurrentValueChanged.AddListener(OnCurrentValueChangedListener);

        ConsumableStat shieldStat = (ConsumableStat)playerEntity.GetStatOfType(StatType.Shield);
        shieldStat.OnFinalValueChanged.AddListener(OnFinalValueChangedListener);
        shieldStat.OnCurrentValueChanged.AddListener(OnCurrentValueChangedListener);

        playerEntity.OnIsInvulnerableChanged.AddListener(OnIsInvulnerableChangedListener);

        UpdateValues(healthStat);
        UpdateValues(shieldStat);
        // Called directly so the tint matches the entity's present state before any change event
        // arrives.
        OnIsInvulnerableChangedListener(playerEntity, playerEntity.IsInvulnerable);

        MainCanvas.enabled = true;
    }

    public void Unsetup(PlayerData playerData, PlayerEntity playerEntity)
    {
        ConsumableStat healthStat = (ConsumableStat)playerEntity.GetStatOfType(StatType.Health);
        healthStat.OnFinalValueChanged.RemoveListener(OnFinalValueChangedListener);
        healthStat.OnCurrentValueChanged.RemoveListener(OnCurrentValueChangedListener);

        ConsumableStat shieldStat = (ConsumableStat)playerEntity.GetStatOfType(StatType.Shield);
        shieldStat.OnFinalValueChanged.RemoveListener(OnFinalValueChangedListener);
        shieldStat.OnCurrentValueChanged.RemoveListener(OnCurrentValueChangedListener);

        playerEntity.OnIsInvulnerableChanged.RemoveListener(OnIsInvulnerableChangedListener);

        MainCanvas.enabled = false;

        // Clearing the data stops LateUpdate from moving the widget after Unsetup.
        _playerData = null;
    }

    private void OnIsInvulnerableChangedListener(DestroyableStatEntity entity, bool isInvulnerable)
    {
        for (int i = 0; i < InvulnerableColorOverrides.Count; i++)
        {
            InvulnerableColorOverrides[i].SetOverride(isInvulnerable);
        }
    }

    private void LateUpdate()
    {
        // _myTransform is cached in Setup, which also sets _playerData, so the null check also
        // ensures the transform is ready.
        if (_playerData != null)
        {
            _myTransform.position = _playerData.SessionData.Interface.Position;
        }
    }

    private void OnFinalValueChangedListener(NonConsumableStat stat, float oldValue, float newValue)
    {
        ConsumableStat consumableStat = (ConsumableStat)stat;
        UpdateValues(consumableStat);
    }

    private void OnCurrentValueChangedListener(ConsumableStat stat, float oldValue, float newValue)
    {
        UpdateValues(stat);
    }

    private void UpdateValues(ConsumableStat stat)
    {
        // Sliders get current over final as a 0 to 1 fraction; other stat types are ignored
        // without a warning.
        switch (stat.StatType)
        {
            case StatType.Health:
                HealthDisplaySlider.SetNewLerpValue(stat.CurrentValue / stat.FinalValue);
                break;
            case StatType.Shield:
                ShieldDisplaySlider.SetNewLerpValue(stat.CurrentValue / stat.FinalValue);
                break;
        }
    }
}
