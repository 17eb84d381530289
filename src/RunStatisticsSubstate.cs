/*
 * Game substate whose back action does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RunStatisticsSubstate : BaseGameSubstate
{
    public override void OnBack()
    {
    }
}
