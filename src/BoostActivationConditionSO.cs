/*
 * Becomes satisfied when the player reference manager reports a galaxy passed without dashing. The
 * flag is cleared on setup and on reset, and otherwise nothing clears it once it is set. The
 * listener is added in CustomSetup and removed in CustomUnsetup.
 */
using UnityEngine;

/*
 * Activation condition for certain achievements, like "pass a galaxy without boosting".
 */
[CreateAssetMenu(menuName = "Achievements/BoostActivationConditionSO", fileName = "BoostActivationConditionSO")]
public class BoostActivationConditionSO : AbstractActivationConditionSO
{
    [Header("Runtime")]
    public bool DidWithoutBoost;

    public BoostActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return DidWithoutBoost;
    }

    public override void CustomReset()
    {
        base.CustomReset();
        DidWithoutBoost = false;
    }

    public override void CustomSetup()
    {
        DidWithoutBoost = false;
        // Only events raised after this registration count.
        PlayerReferenceManager.Instance.OnGalaxyPassWithoutDashing.AddListener(OnGalaxyPassWithoutDashingListener);
    }

    private void OnGalaxyPassWithoutDashingListener()
    {
        DidWithoutBoost = true;
        // The flag is set before Satisfy so that a recheck of IsSatisfied, as
        // BaseAchievementData's callback performs, already sees true.
        Satisfy();
    }

    public override void CustomUnsetup()
    {
        PlayerReferenceManager.Instance.OnGalaxyPassWithoutDashing.RemoveListener(OnGalaxyPassWithoutDashingListener);
    }
}
