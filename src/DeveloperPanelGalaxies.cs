/*
 * Builds one button per biome listed by GalaxyProgressDataManager. Each click works only in the
 * gameplay scene and the playing state: it records progress for that biome with a random number
 * and then starts travel to the next galaxy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DeveloperPanelGalaxies : DeveloperPanel
{
    [Header ("Galaxies")]
    public Transform GalaxyButtonParent;
    public Button OptionPrefabButton;

    public override void SetupOnce(DeveloperOptions options, int panelIndex)
    {
        base.SetupOnce(options, panelIndex);

        SetupGalaxies();
    }

    void SetupGalaxies()
    {
        List<string> biomeIDs = GalaxyProgressDataManager.Instance.BiomeIDs;
        for (int i = 0; i < biomeIDs.Count; i++)
        {
            string biomeID = biomeIDs[i];
            AddButton(biomeID);
        }
    }

    void AddButton(string biomeID)
    {
        // Each instance is parented under GalaxyButtonParent, and its scale is reset to one after
        // reparenting.
        Button addedButton = Instantiate(OptionPrefabButton);
        var rect = addedButton.GetComponent<RectTransform>();
        rect.SetParent(GalaxyButtonParent);
        rect.localScale = Vector3.one;
        
        var button = addedButton.GetComponent<Button>();
        var text = button.GetComponentInChildren<Text>();
        
        text.text = "Go To " + GalaxyProgressDataManager.Instance.GetBiomeDataFromID(biomeID).BiomeDisplayName;
        
        // The lambda captures this call's biomeID, so each button targets its own biome.
        UnityAction action = () => GoToGalaxyBiome(biomeID);
        button.onClick.AddListener(action);
    }

    void GoToGalaxyBiome(string biomeID)
    {
        if (!SceneDataManager.Instance.IsGameplayScene())
        {
            Debug.LogError("You have to be in the gameplay scene");
            return;
        }

        if (!(GameLogic.Instance.CurrentState is GameStatePlaying))
        {
            Debug.LogError("You have to be in the playing game state");
            return;
        }
        
        // Random.Range with int bounds excludes the maximum, so the number lies between
        // int.MinValue and int.MaxValue minus one; progress is added before the travel call.
        GalaxyProgressRuntimeManager.Instance.AddGalaxyProgressData(biomeID, UnityEngine.Random.Range(int.MinValue, int.MaxValue));
        PortalTransitionManager.Instance.TravelToNextGalaxy();
    }
}
