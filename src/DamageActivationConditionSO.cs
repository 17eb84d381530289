/*
 * Becomes satisfied when the player reference manager reports a galaxy passed without damage. The
 * flag is cleared on setup and on reset, and otherwise nothing clears it once it is set. The
 * listener is added in CustomSetup and removed in CustomUnsetup.
 */
using UnityEngine;

/*
 * Activation condition for certain achievements, like "pass a galaxy without taking damage".
 */
[CreateAssetMenu(menuName = "Achievements/DamageActivationConditionSO", fileName = "DamageActivationConditionSO")]
public class DamageActivationConditionSO : AbstractActivationConditionSO
{
    [Header("Runtime")]
    public bool DidWithoutDamage;

    public DamageActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return DidWithoutDamage;
    }

    public override void CustomReset()
    {
        base.CustomReset();
        DidWithoutDamage = false;
    }

    public override void CustomSetup()
    {
        DidWithoutDamage = false;
        // Only events raised after this registration count.
        PlayerReferenceManager.Instance.OnGalaxyPassWithoutDamage.AddListener(OnGalaxyPassWithoutDamageListener);
    }

    private void OnGalaxyPassWithoutDamageListener()
    {
        DidWithoutDamage = true;
        // The flag is set before Satisfy so that a recheck of IsSatisfied already sees true.
        Satisfy();
    }

    public override void CustomUnsetup()
    {
        PlayerReferenceManager.Instance.OnGalaxyPassWithoutDamage.RemoveListener(OnGalaxyPassWithoutDamageListener);
    }
}
