/*
 * An asset that unlocks one achievement once every listed condition holds. Setup hands each
 * condition SatisfyCallback. Whenever a condition reports satisfaction, all conditions are checked
 * again, and only if each one holds is the achievement unlocked through the runtime manager and
 * every condition unregistered.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Achievements/Base Achievement Data", fileName = "BaseAchievementData")]
public class BaseAchievementData : ScriptableObject
{
    public string ApiID = string.Empty;
    public List<AbstractActivationConditionSO> Conditions = new List<AbstractActivationConditionSO>();

    public BaseAchievementData()
    {
    }

    /// <summary>
    /// Stops at the first unsatisfied condition in list order. An empty list returns true.
    /// </summary>
    public bool CheckConditions()
    {
        for (int i = 0; i < Conditions.Count; i++)
        {
            bool isSatisfied = Conditions[i].IsSatisfied();
            if (!isSatisfied)
            {
                return false;
            }
        }

        return true;
    }

    public virtual void Achieve()
    {
        if (AchievementsRuntimeManager.HasInstance)
        {
            AchievementsRuntimeManager.Instance.AchievementProvider.UnlockAchievement(ApiID);
        }

        // Runs even when no runtime manager exists, so the conditions stop calling back after the
        // first full match.
        Unsetup();
    }

    private void SatisfyCallback()
    {
        if (CheckConditions())
        {
            Achieve();
        }
    }

    public virtual void Setup()
    {
        for (int i = 0; i < Conditions.Count; i++)
        {
            Conditions[i].Setup(SatisfyCallback);
        }
    }

    public virtual void Unsetup()
    {
        for (int i = 0; i < Conditions.Count; i++)
        {
            Conditions[i].Unsetup();
        }
    }

    /// <summary>
    /// Forwards the reset to each condition in list order and does not re-run Setup.
    /// </summary>
    public virtual void CustomReset()
    {
        for (int i = 0; i < Conditions.Count; i++)
        {
            Conditions[i].CustomReset();
        }
    }
}
