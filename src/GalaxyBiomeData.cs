/*
 * Describes one galaxy biome as an editable asset: its ID and display name, boss rules, portal
 * prefabs, a threat threshold, and links to separate scene, generation, background, audio, UI and
 * post-process assets. Its only logic is HasBoss, which asks the linked scene-situation asset's
 * gameplay-type index unless the override flag forces no boss.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/BiomeData/GalaxyBiomeData", fileName = "GalaxyBiomeData")]
public class GalaxyBiomeData : ScriptableObject
{
    public string BiomeID = string.Empty;

    public string BiomeDisplayName = "Biome Display Name";


    [Header("Boss Related-related Biome Data")]
    public bool ShouldOverrideHasNoBoss = false;

    public int BossMinGalaxyEnterCount = 1;

    public float BossChanceAfterFirst = 0.33f;


    [Header("Portal-related Biome Data")]
    public GameObject SectorPortalPrefab;

    public GameObject BossPortalPrefab;


    [Header("Scenes")]
    public GalaxyBiomeSceneSituationData SceneData;


    [Header("Generation Parameters")]
    public GalaxyBiomeGenerationData GenerationData;


    [Header("Engage Threat Threshold")]
    public int EngageThreatThreshold = 4;

    [Header("Background")]
    public GalaxyBiomeBackgroundData BackgroundData;


    [Header("Audio")]
    public GalaxyBiomeAudioData AudioData;


    [Header("UI")]
    public GalaxyBiomeUIData UIData;


    [Header("PostProcess")]
    public PPFXData PPFXData;




    /// <summary>
    /// True only when the override is off and SceneData indexes at least one Boss entry; that index
    /// holds only Center situations, and when none match, the lookup also logs a warning.
    /// </summary>
    public bool HasBoss
    {
        get
        {
            if (ShouldOverrideHasNoBoss)
            {
                return false;
            }

            return SceneData.GetIndicesOfContentTypeSituations(SituationGameplayContentType.Boss).Count > 0;
        }
    }




}
