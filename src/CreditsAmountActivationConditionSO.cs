/*
 * Satisfied the first time the shared credit total, right after a change, passes the CompareType
 * test against CreditsAmount. Only changes made after setup are seen. Credits already held at
 * setup therefore do not count until the total changes again.
 */
using UnityEngine;

/*
 * Activation condition for certain achievements, like "have x credits".
 */
[CreateAssetMenu(menuName = "Achievements/CreditsAmountActivationConditionSO", fileName = "CreditsAmountActivationConditionSO")]
public class CreditsAmountActivationConditionSO : AbstractActivationConditionSO
{
    public int CreditsAmount;

    [Header("Runtime")]
    public bool IsReached;

    /// <summary>
    /// Selects the comparison CompareUtilities applies between the new total and CreditsAmount.
    /// </summary>
    public ConditionCompareType CompareType = ConditionCompareType.Equal;

    public CreditsAmountActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return IsReached;
    }

    public override void CustomReset()
    {
        base.CustomReset();
        IsReached = false;
    }

    public override void CustomSetup()
    {
        IsReached = false;
        PlayerReferenceManager.Instance.SharedPlayerCreditsManager.OnCreditsChanged.AddListener(OnCreditsChangedListener);
    }

    private void OnCreditsChangedListener(int oldValue, int newValue)
    {
        // Only newValue is tested. The old value is ignored, so the direction of the change does
        // not matter.
        if (CompareUtilities.Compare(newValue, CompareType, CreditsAmount))
        {
            IsReached = true;
            Satisfy();
        }
    }

    public override void CustomUnsetup()
    {
        PlayerReferenceManager.Instance.SharedPlayerCreditsManager.OnCreditsChanged.RemoveListener(OnCreditsChangedListener);
    }
}
