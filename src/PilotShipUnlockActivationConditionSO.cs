/*
 * Listens to the global progression manager's pilot/ship unlock event. Depending on configuration,
 * it is satisfied by a specific ID being unlocked or by the total unlock count reaching a
 * threshold. The flag is cleared on setup and reset.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Achievements/PilotShipUnlockActivationConditionSO", fileName = "PilotShipUnlockActivationConditionSO")]
public class PilotShipUnlockActivationConditionSO : AbstractActivationConditionSO
{
    public bool UnlockOnSpecificPilotShip = false;

    [Header("Runtime")]
    public bool DidUnlock = false;

    public bool UnlockPilot = true;
    
    /// <summary>
    /// A negative value, the default, lets any unlock of the matching kind satisfy.
    /// </summary>
    public int CountRequired = -1;

    public string SpecificPilotShipID = string.Empty;

    public PilotShipUnlockActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return DidUnlock;
    }

    public override void CustomReset()
    {
        base.CustomReset();
        DidUnlock = false;
    }

    public override void CustomSetup()
    {
        DidUnlock = false;
        AccountReferenceManager.Instance.GlobalProgressionManager.OnUnlockPilotShip.AddListener(OnUnlockPilotShipListener);
    }

    private void OnUnlockPilotShipListener(bool isUnlockPilot, string pilotShipIDUnlocked, int totalUnlockCount)
    {
        // Events whose kind flag differs from UnlockPilot are dropped before any other test.
        if (isUnlockPilot != UnlockPilot)
        {
            return;
        }

        if (UnlockOnSpecificPilotShip)
        {
            // On this path CountRequired is not consulted, and only an exact ID match satisfies.
            if (pilotShipIDUnlocked.Equals(SpecificPilotShipID))
            {
                DidUnlock = true;
                Satisfy();
            }
        }
        else
        {
            // With CountRequired 5, an unlock that brings totalUnlockCount to 5 or more satisfies.
            // With -1, the first matching unlock does.
            if (CountRequired < 0 || totalUnlockCount >= CountRequired)
            {
                DidUnlock = true;
                Satisfy();
            }
        }
    }

    public override void CustomUnsetup()
    {
        AccountReferenceManager.Instance.GlobalProgressionManager.OnUnlockPilotShip.RemoveListener(OnUnlockPilotShipListener);
    }
}
