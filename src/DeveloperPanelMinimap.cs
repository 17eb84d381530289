/*
 * Provides developer buttons for the current sector and the galaxy space jump: killing everything
 * in the sector, collecting its keys, and forcing or releasing a jump override on
 * GalaxySpaceJumpManager. SetupOnce binds the five buttons, and the three override buttons share
 * one color that shows whether an override is active.
 */
using UnityEngine.UI;
using UnityEngine;
using StatSystem;
using Utilities;
using Belvaren.Data.GameObjectTheme;

public class DeveloperPanelMinimap : DeveloperPanel
{
    [Header("Minimap")]
    public Button ButtonKillAllInSector;
    public Button ButtonPickupAllKeysInSector;
    public Button ButtonOverrideSpaceJumpTrue;
    public Button ButtonOverrideSpaceJumpFalse;
    public Button ButtonOverrideSpaceJumpTurnOffOverride;

    public Color ButtonColorNeutral = Color.white;
    public Color ButtonColorOverrideOn = Color.red;

    #region Core

    /// <summary>
    /// Only forwards to the base class; no state in this panel depends on the scene.
    /// </summary>
    public override void RefreshOnSceneChanged(DeveloperOptions options, int panelIndex)
    {
        base.RefreshOnSceneChanged(options, panelIndex);
    }

    public override void SetupOnce(DeveloperOptions options, int panelIndex)
    {
        base.SetupOnce(options, panelIndex);

        ButtonKillAllInSector.onClick.AddListener(OnKillAllInSectorListener);
        ButtonPickupAllKeysInSector.onClick.AddListener(OnPickupAllKeysInSectorListener);
        ButtonOverrideSpaceJumpFalse.onClick.AddListener(OnOverrideSpaceJumpFalseListener);
        ButtonOverrideSpaceJumpTrue.onClick.AddListener(OnOverrideSpaceJumpTrueListener);
        ButtonOverrideSpaceJumpTurnOffOverride.onClick.AddListener(OnOverrideSpaceJumpTurnOffListener);
    }

    #endregion

    #region Listeners

    private void OnKillAllInSectorListener()
    {
        SectorRegistrationRuntimeManager.Instance.KillAllInCurrentSector();
    }

    private void OnPickupAllKeysInSectorListener()
    {
        // The count returned by despawning the sector's "Key" occlusion objects is added to the
        // shared key count, so each removed object adds one.
        int count = SectorRegistrationRuntimeManager.Instance.DespawnAllOcclusionObjectsInCurrentSector("Key");

        PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount += count;
    }

    /// <summary>
    /// All three override buttons get the same color, so the color shows whether an override is on
    /// but not which value it forces.
    /// </summary>
    private void SetButtonOverrideColor(bool value)
    {
        Color overrideColor = (value ? ButtonColorOverrideOn : ButtonColorNeutral);

        ButtonOverrideSpaceJumpFalse.targetGraphic.color = overrideColor;
        ButtonOverrideSpaceJumpTrue.targetGraphic.color = overrideColor;
        ButtonOverrideSpaceJumpTurnOffOverride.targetGraphic.color = overrideColor;
    }

    private void OnOverrideSpaceJumpTrueListener()
    {
        // Passes true for both arguments; the false listener differs only in the second one.
        GalaxySpaceJumpManager.Instance.SetOverrideJump(true, true);
        SetButtonOverrideColor(true);
    }

    private void OnOverrideSpaceJumpFalseListener()
    {
        GalaxySpaceJumpManager.Instance.SetOverrideJump(true, false);
        SetButtonOverrideColor(true);
    }

    private void OnOverrideSpaceJumpTurnOffListener()
    {
        // Turning off clears UseOverrideJumpStatus directly rather than going through
        // SetOverrideJump.
        GalaxySpaceJumpManager.Instance.UseOverrideJumpStatus = false;
        SetButtonOverrideColor(false);
    }

    #endregion
}
