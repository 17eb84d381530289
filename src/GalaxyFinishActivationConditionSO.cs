/*
 * Listens to the global progression manager's galaxy-finish event and becomes satisfied once the
 * finish count for BiomeID reaches FinishCount. The flag is cleared on setup and reset.
 */
using UnityEngine;

/*
 * Activation condition for completing a galaxy X times.
 */
[CreateAssetMenu(menuName = "Achievements/GalaxyFinishActivationConditionSO", fileName = "GalaxyFinishActivationConditionSO")]
public class GalaxyFinishActivationConditionSO : AbstractActivationConditionSO
{
    [Header("Runtime")]
    public bool DidFinish;

    public string BiomeID = "Purple";

    public int FinishCount = 1;

    public GalaxyFinishActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return DidFinish;
    }

    public override void CustomReset()
    {
        base.CustomReset();
        DidFinish = false;
    }

    public override void CustomSetup()
    {
        DidFinish = false;
        AccountReferenceManager.Instance.GlobalProgressionManager.OnGalaxyFinish.AddListener(OnGalaxyFinishListener);
    }

    private void OnGalaxyFinishListener(string id, int count)
    {
        // Finishes of other biomes are ignored. With FinishCount 3, the event reporting a count of
        // 3 or more for BiomeID satisfies, so one late registration can still catch up on the next
        // finish.
        if (id.Equals(this.BiomeID) && count >= this.FinishCount)
        {
            DidFinish = true;
            Satisfy();
        }
    }

    public override void CustomUnsetup()
    {
        AccountReferenceManager.Instance.GlobalProgressionManager.OnGalaxyFinish.RemoveListener(OnGalaxyFinishListener);
    }
}
