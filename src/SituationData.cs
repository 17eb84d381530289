using UnityEngine;

/// <summary>
/// Describes one situation scene: its name, where in the hex grid it may stand and how large it
/// is. Biome scene data lists these; the generation picks them by content type.
/// </summary>
[CreateAssetMenu(menuName = "Data/BiomeData/SituationData", fileName = "SituationData")]
public class SituationData : ScriptableObject
{
    [Header("Scene")]
    public string SceneName = string.Empty;

    [Header("Content")]
    public SituationContentType ContentType = SituationContentType.Center;

    /// <summary>
    /// Only read for Center situations.
    /// </summary>
    public SituationGameplayContentType GameplayContentType = SituationGameplayContentType.None;

    /// <summary>
    /// Arrival situations flagged as ambush are used for single cell sectors.
    /// </summary>
    public bool UseAsAmbush;

    [Header("Generation")]
    public bool AllowDecorators = true;
    public bool CanBeRotated = true;

    [Header("Implicit Size")]
    public float Radius;

    /// <summary>
    /// Used instead of Radius for content types whose details do not use the radius.
    /// </summary>
    public Vector2 RectangleSize;
}
