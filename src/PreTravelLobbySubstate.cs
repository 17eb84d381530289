/*
 * Substate run just before travelling to the next galaxy. On start it makes all players
 * invulnerable. A coroutine then spawns the portal gravity zone at SharedPortalPosition and locks
 * each active player's movement and input. It hides player graphics after one delay and starts the
 * galaxy travel after a second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreTravelLobbySubstate : BaseGameSubstate
{
    [Header("Runtime-this is set from code")]
    public Vector3 SharedPortalPosition;

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);
        PlayerReferenceManager.Instance.SetInvulnerabilityOverrideToAllPlayers(true);
        // Started by name, so renaming CRT breaks this call without a compile error.
        StartCoroutine("CRT");
    }

    private IEnumerator CRT()
    {

		Utilities.Pool.Instance.Spawn(ShipDataManager.Instance.PortalGravityZonePrefab.transform, SharedPortalPosition, Quaternion.identity, null);


        PlayerReferenceManager.Instance.ForeachActivePlayerInterface((pd) => { pd.SessionData.Interface.InputController.CanAcceptMovementInput = false; pd.SessionData.Interface.PlayerRepresentationController.SpawnPreTravelPrefab(); });
        // Movement input is cut in the previous pass; this pass stops each controller and then
        // blocks all input.
        PlayerReferenceManager.Instance.ForeachActivePlayerInterface((pd) => { pd.SessionData.Interface.InputController.Stop(true); pd.SessionData.Interface.InputController.CanAcceptInput = false; });

        // WaitForSeconds runs on scaled time, so a time scale of 0 holds the sequence here.
        yield return new WaitForSeconds(ShipDataManager.Instance.WaitSecondsBeforeTurnOff);

        PlayerReferenceManager.Instance.SetAllPlayerGraphics(false);


        yield return new WaitForSeconds(ShipDataManager.Instance.WaitSecondsBeforeTravel);


        PortalTransitionManager.Instance.TravelToNextGalaxy();
    }

    public override void OnBack()
    {
    }
}
