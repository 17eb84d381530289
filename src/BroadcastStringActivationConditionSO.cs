/*
 * Satisfied once GameLogic broadcasts a string equal to BroadcastString, with registration handled
 * in CustomSetup and CustomUnsetup. BroadcastStringEffect is one source of such broadcasts.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Achievements/BroadcastStringActivationConditionSO", fileName = "BroadcastStringActivationConditionSO")]
public class BroadcastStringActivationConditionSO : AbstractActivationConditionSO
{
    public bool IsBroadcast = false;

    public string BroadcastString = string.Empty;

    public BroadcastStringActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return IsBroadcast;
    }

    public override void CustomSetup()
    {
        // Cleared here so a broadcast sent before registration does not count.
        IsBroadcast = false;
        GameLogic.Instance.OnBroadcastEvent.AddListener(OnBroadcastListener);
    }

    private void OnBroadcastListener(string s)
    {
        // string.Equals compares ordinally and case-sensitively, so "Boss" does not match "boss".
        // Non-matching broadcasts leave the flag unchanged.
        if (s.Equals(BroadcastString))
        {
            IsBroadcast = true;
            Satisfy();
        }
    }

    public override void CustomUnsetup()
    {
        GameLogic.Instance.OnBroadcastEvent.RemoveListener(OnBroadcastListener);
    }

    public override void CustomReset()
    {
        base.CustomReset();
        IsBroadcast = false;
    }
}
