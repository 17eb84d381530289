/*
 * When triggered, sets ObjectToChangeActive to NewActiveState, but only if the current quality
 * level compares true against QualitySettingsLevel using CompareType.
 */
using UnityEngine;

public class QualitySettingsActiveEffect : Belvaren.Systems.TriggerEffect.AbstractEffect
{
    public GameObject ObjectToChangeActive;
    public bool NewActiveState;
    public ConditionCompareType CompareType = ConditionCompareType.Less;
    public int QualitySettingsLevel = 1;

    public override void Trigger(GameObject gameObject)
    {
        if(CompareUtilities.Compare(QualitySettings.GetQualityLevel(), CompareType, QualitySettingsLevel))
        {
            ObjectToChangeActive.SetActive(NewActiveState);
        }
    }
}
