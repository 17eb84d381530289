using UnityEngine;

/// <summary>
/// One placement of a situation scene: the grid element it belongs to, its world position and
/// rotation, and what the situation sets itself up with.
/// </summary>
public class SceneRuntimeLoadDataCell
{
    public GalaxyHexCellBase CellBase;
    public Vector3 Position;

    /// <summary>
    /// Degrees around z.
    /// </summary>
    public float Rotation;

    /// <summary>
    /// Marker index that ends up at marker slot 0 after the rotation.
    /// </summary>
    public int FirstMarkerDueToRotation;

    public bool UseCustomSeed;
    public int CustomSeed;

    public bool ShouldSetupAsKey;

    public string NextBiomeID = string.Empty;
    public int NextBiomeSeed = -1;
}
