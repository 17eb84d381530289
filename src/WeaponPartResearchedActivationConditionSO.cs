/*
 * Listens for a weapon part becoming fully researched and becomes satisfied when that part's type
 * equals WeaponPartType. The flag is cleared on setup and reset, and registration follows
 * CustomSetup and CustomUnsetup.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Achievements/WeaponPartResearchedActivationConditionSO", fileName = "WeaponPartResearchedActivationConditionSO")]
public class WeaponPartResearchedActivationConditionSO : AbstractActivationConditionSO
{
    public WeaponPartType WeaponPartType;

    [Header("Runtime")]
    public bool DidResearch;

    public WeaponPartResearchedActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return DidResearch;
    }

    public override void CustomReset()
    {
        base.CustomReset();
        DidResearch = false;
    }

    public override void CustomSetup()
    {
        DidResearch = false;
        AccountReferenceManager.Instance.GlobalProgressionManager.OnWeaponPartFullyResearched.AddListener(OnWeaponPartFullyResearchedListener);
    }

    private void OnWeaponPartFullyResearchedListener(string weaponPartID)
    {
        // The event carries only a part ID, so the type is looked up through the weapon component
        // manager. Fully researching any part of the configured type satisfies, and parts of other
        // types leave the flag unchanged.
        var weaponPart = WeaponComponentManager.Instance.GetWeaponPartType(weaponPartID);
        if (weaponPart == WeaponPartType)
        {
            DidResearch = true;
            this.Satisfy();
        }
    }

    public override void CustomUnsetup()
    {
        AccountReferenceManager.Instance.GlobalProgressionManager.OnWeaponPartFullyResearched.RemoveListener(OnWeaponPartFullyResearchedListener);
    }
}
