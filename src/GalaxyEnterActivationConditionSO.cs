/*
 * Satisfied when the game leaves the loading state in a gameplay scene whose current galaxy biome
 * ID equals GalaxyBiomeID. The listener registration comes from GameStateActivationConditionSO.
 */
using System;
using UnityEngine;

/*
 * Condition for entering a specific galaxy.
 */
[CreateAssetMenuAttribute(menuName = "Achievements/GalaxyEnterActivationConditionSO", fileName = "GalaxyEnterActivationConditionSO")]
public class GalaxyEnterActivationConditionSO : GameStateActivationConditionSO
{
    public string GalaxyBiomeID;

    [Header("Runtime")]
    public bool DidEnter;

    public GalaxyEnterActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return DidEnter;
    }

    public override void CustomSetup()
    {
        // base.CustomSetup registers the state-change listener, and the flag is cleared
        // afterwards.
        base.CustomSetup();
        DidEnter = false;
    }

    protected override void OnGameStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
    {
        base.OnGameStateChangedListener(oldState, newState);

        // Requiring the old state to be loading limits this to the moment of arrival, not every
        // later state change in the galaxy. The new state is not inspected.
        if ((oldState is GameStateLoading) && SceneDataManager.Instance.IsGameplayScene() && GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.BiomeID.Equals(GalaxyBiomeID))
        {
            DidEnter = true;
            Satisfy();
        }
    }

    public override void CustomReset()
    {
        base.CustomReset();
        DidEnter = false;
    }
}
