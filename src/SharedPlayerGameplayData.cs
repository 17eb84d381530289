/*
 * Asset with two flags, both true by default, for setting key and credits counts on setup.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/CommonUI/SharedPlayerGameplayData", fileName = "SharedPlayerGameplayData")]
public class SharedPlayerGameplayData : AbstractData
{
    public bool SetKeyCountOnSetup = true;
    public bool SetCreditsCountOnSetup =true;
}
