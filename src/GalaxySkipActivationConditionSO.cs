/*
 * Listens to the shared progress manager's skip count and becomes satisfied once it reaches
 * SkipCount. The flag is cleared on setup and reset, with registration in CustomSetup and
 * CustomUnsetup.
 */
using UnityEngine;

/*
 * Activation condition for using X skips total.
 */
[CreateAssetMenu(menuName = "Achievements/GalaxySkipActivationConditionSO", fileName = "GalaxySkipActivationConditionSO")]
public class GalaxySkipActivationConditionSO : AbstractActivationConditionSO
{
    [Header("Runtime")]
    public bool DidSkips;

    public int SkipCount = 1;

    public GalaxySkipActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return DidSkips;
    }

    public override void CustomSetup()
    {
        DidSkips = false;
        PlayerReferenceManager.Instance.SharedPlayerProgressManager.OnSkipCountChanged.AddListener(OnSkipCountChangedListener);
    }

    private void OnSkipCountChangedListener(int oldCount, int newCount)
    {
        // With SkipCount 1, the first change to a count of 1 or more satisfies. Every later change
        // at or above the target calls Satisfy again.
        if (newCount >= SkipCount)
        {
            DidSkips = true;
            Satisfy();
        }
    }

    public override void CustomUnsetup()
    {
        PlayerReferenceManager.Instance.SharedPlayerProgressManager.OnSkipCountChanged.RemoveListener(OnSkipCountChangedListener);
    }

    public override void CustomReset()
    {
        base.CustomReset();
        DidSkips = false;
    }
}
