/*
 * Statistics substate that adds nothing; Back does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalStatisticsSubstate : BaseGameSubstate
{
    public override void OnBack()
    {
    }
}
