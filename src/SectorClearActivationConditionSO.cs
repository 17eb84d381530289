/*
 * On entering play in the galaxy whose biome ID equals GalaxyBiomeID, checks whether every galaxy
 * progress entry but the last has all sectors cleared. If so, it becomes satisfied. The listener
 * comes from GameStateActivationConditionSO, and the flag is cleared on setup and reset.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Achievements/SectorClearActivationConditionSO", fileName = "SectorClearActivationConditionSO")]
public class SectorClearActivationConditionSO : GameStateActivationConditionSO
{
    [Header("Runtime")]
    public bool IsAllCleared = false;

    public string GalaxyBiomeID = "RedFinal";

    public SectorClearActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return IsAllCleared;
    }

    public override void CustomSetup()
    {
        // base.CustomSetup registers the state-change listener, and the flag is cleared
        // afterwards.
        base.CustomSetup();
        IsAllCleared = false;
    }

    protected override void OnGameStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
    {
        base.OnGameStateChangedListener(oldState, newState);

        // Only transitions out of loading or a cinematic into playing or story dialog are
        // examined, so ordinary state changes during play are skipped.
        if (oldState is GameStateLoading || oldState is GameStateCinematic)
        {
            if (newState is GameStatePlaying || newState is GameStateStoryDialog)
            {
                if (SceneDataManager.Instance.IsGameplayScene() && GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID.Equals(GalaxyBiomeID))
                {
                    // The progress list is read at the moment of entry, so sectors cleared after
                    // entering are not seen until the next qualifying transition.
                    var galaxyData = GalaxyProgressRuntimeManager.Instance.GalaxyProgressData;
                    bool isAllCleared = true;
                    // With five entries, only indices 0 to 3 are checked. With one or zero entries
                    // the loop does not run and isAllCleared stays true.
                    for (int i = 0; i < galaxyData.Count - 1; i++) // note: we stop at one before the end to skip boss finish for Final Greed
                    {
                        if (!galaxyData[i].ClearedAllSectors)
                        {
                            isAllCleared = false;
                            break;
                        }
                    }

                    if (isAllCleared)
                    {
                        IsAllCleared = true;
                        Satisfy();
                    }
                }
            }
        }
    }

    public override void CustomReset()
    {
        base.CustomReset();
        IsAllCleared = false;
    }
}
