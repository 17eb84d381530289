/*
 * Plays the departure sequence before a portal journey. On start, players become invulnerable, a
 * gravity zone spawns at SharedPortalPosition, and players lose input and then their ship
 * graphics, after which PortalTransitionManager starts the travel. Code sets the destination
 * fields before entering: the next galaxy comes first, then the lobby, otherwise TargetPosition
 * with the two callbacks. RestoreGraphics undoes the input, graphics and invulnerability changes,
 * and TravellingPlayingSubstate calls it once its screen fade has passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Utilities;
using System.Collections;

public class PreTravelPlayingSubstate : BaseGameSubstate
{
    [Header("Runtime-this is set from code")]
    public Vector3 SharedPortalPosition;

    public bool GoToNextGalaxy;

    public bool GoToLobby;

    public Vector3 TargetPosition;

    /// <summary>
    /// Passed along on coordinate travel and reset right after.
    /// </summary>
    public bool IsTravellingToBoss;

    public Action ActionOnDoneCallback;

    public Action ActionOnPreFadeOutCallback;

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);

        // Disable damage and collisions
        PlayerReferenceManager.Instance.SetInvulnerabilityOverrideToAllPlayers(true);

        StartCoroutine("CRT");
    }

    private IEnumerator CRT()
    {
        // ANIM setups
        Transform spawnedGravityZone = Pool.Instance.Spawn(ShipDataManager.Instance.PortalGravityZonePrefab.transform, SharedPortalPosition, Quaternion.identity);

        // Movement input is cut before the pre-travel prefab spawns, and all input is cut in a
        // second pass.
        PlayerReferenceManager.Instance.ForeachActivePlayerInterface((pd) =>
        {
            pd.SessionData.Interface.InputController.CanAcceptMovementInput = false;
            pd.SessionData.Interface.PlayerRepresentationController.SpawnPreTravelPrefab();
        });

        // Disable input
        PlayerReferenceManager.Instance.ForeachActivePlayerInterface((pd) =>
        {
            pd.SessionData.Interface.InputController.CanAcceptInput = false;
        });

        // Both waits use scaled time, so they only finish while timeScale is above 0.
        yield return new WaitForSeconds(ShipDataManager.Instance.WaitSecondsBeforeTurnOff);

        // Turn off each ship graphics
        // ANIM - from this to end of code here
        PlayerReferenceManager.Instance.SetAllPlayerGraphics(false);

        yield return new WaitForSeconds(ShipDataManager.Instance.WaitSecondsBeforeTravel);

        // GoToLobby and IsTravellingToBoss are cleared after use, so each applies to one trip.
        if (GoToNextGalaxy)
        {
            // The finished biome is recorded before travel starts. The gameplay-galaxy-finished
            // trigger fires only in a gameplay scene.
            AccountReferenceManager.Instance.GlobalProgressionManager.FinishGalaxyBiome(GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.BiomeID);

            if (SceneDataManager.Instance.IsGameplayScene())
            {
                PlayerReferenceManager.Instance.TriggerGameplayGalaxyFinished();
            }

            // Will take a lot of time,
            PortalTransitionManager.Instance.TravelToNextGalaxy();
        }
        else if (GoToLobby)
        {
            GoToLobby = false;
            PortalTransitionManager.Instance.TravelToLobby(false);
        }
        else
        {
            // Will take a lot of time,
            PortalTransitionManager.Instance.TravelToCoordinates(TargetPosition, IsTravellingToBoss, ActionOnDoneCallback, ActionOnPreFadeOutCallback);

            IsTravellingToBoss = false;
        }

    }

    // Bring back ships etc
    public void RestoreGraphics()
    {
        // Reverses the input, graphics and invulnerability changes made by OnStateStart and CRT.
        PlayerReferenceManager.Instance.ForeachActivePlayerInterface((pd) =>
        {
            pd.SessionData.Interface.InputController.CanAcceptMovementInput = true;
            pd.SessionData.Interface.InputController.CanAcceptInput = true;
        });

        PlayerReferenceManager.Instance.SetAllPlayerGraphics(true);

        PlayerReferenceManager.Instance.SetInvulnerabilityOverrideToAllPlayers(false);
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);
    }

    public override void OnBack()
    {
        // No-op
    }
}
