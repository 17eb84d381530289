using System.Collections.Generic;

/// <summary>
/// One situation scene to load additively, and every placement of it. The scene is loaded once;
/// its root is copied for each cell.
/// </summary>
public class SceneRuntimeLoadData
{
    public string SceneName = string.Empty;
    public List<SceneRuntimeLoadDataCell> Cells = new List<SceneRuntimeLoadDataCell>();
}
