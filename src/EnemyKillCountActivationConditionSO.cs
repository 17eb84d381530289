/*
 * Watches the shared kill manager's current count and becomes satisfied once it reaches
 * KilledCount. The flag is cleared on setup and reset. Registration follows CustomSetup and
 * CustomUnsetup.
 */
using UnityEngine;

/*
 * This class is an achievement activation that listens on kill count changes to see if X kills have been reached.
 *  
 */
[CreateAssetMenu(menuName = "Achievements/EnemyKillCountActivationConditionSO", fileName = "EnemyKillCountActivationConditionSO")]
public class EnemyKillCountActivationConditionSO : AbstractActivationConditionSO
{
    public bool IsKilled;

    /// <summary>
    /// Target count, compared against the new value of each change.
    /// </summary>
    public int KilledCount = 10000;

    public EnemyKillCountActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return IsKilled;
    }

    public override void CustomSetup()
    {
        IsKilled = false;
        PlayerReferenceManager.Instance.SharedPlayerKillManager.OnCurrentKillCountChanged.AddListener(OnCurrentKillCountChangedListener);
    }

    private void OnCurrentKillCountChangedListener(int oldCount, int newCount)
    {
        // Using >= means a jump past the target still satisfies, e.g. 9998 to 10002 with
        // KilledCount 10000. Each later change at or above the target calls Satisfy again.
        if (newCount >= KilledCount)
        {
            IsKilled = true;
            Satisfy();
        }
    }

    public override void CustomUnsetup()
    {
        PlayerReferenceManager.Instance.SharedPlayerKillManager.OnCurrentKillCountChanged.RemoveListener(OnCurrentKillCountChangedListener);
    }

    public override void CustomReset()
    {
        base.CustomReset();
        IsKilled = false;
    }
}
