/*
 * Listens to the global progression manager's found-passive-ability event and becomes satisfied
 * once the reported count reaches UnlockedPassiveAbilitiesCount. The flag is cleared on setup and
 * reset.
 */
using UnityEngine;

/*
 * Activation condition for certain achievements, like "find 20 different passive abilities".
 */
[CreateAssetMenu(menuName = "Achievements/PassiveAbilityActivationConditionSO", fileName = "PassiveAbilityActivationConditionSO")]
public class PassiveAbilityActivationConditionSO : AbstractActivationConditionSO
{
    [Header("Runtime")]
    public bool DidFind;

    public int UnlockedPassiveAbilitiesCount = 20;

    public PassiveAbilityActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return DidFind;
    }

    public override void CustomSetup()
    {
        DidFind = false;
        AccountReferenceManager.Instance.GlobalProgressionManager.OnFoundPassiveAbility.AddListener(OnFoundPassiveAbilityListener);
    }

    private void OnFoundPassiveAbilityListener(string id, int count)
    {
        // The found ability's id is ignored, and only the count sent with it is compared. With the
        // default 20, the event reporting 20 or more satisfies.
        if (count >= this.UnlockedPassiveAbilitiesCount)
        {
            DidFind = true;
            Satisfy();
        }
    }

    public override void CustomUnsetup()
    {
        AccountReferenceManager.Instance.GlobalProgressionManager.OnFoundPassiveAbility.RemoveListener(OnFoundPassiveAbilityListener);
    }

    public override void CustomReset()
    {
        base.CustomReset();
        DidFind = false;
    }
}
