using UnityEngine;

/// <summary>
/// A behaviour in a situation scene that sets itself up from the cell it is placed for. Called by
/// the situation, after placement and before activation, so OnEnable already sees the data.
/// </summary>
public abstract class SituationCellSetupBehaviour : MonoBehaviour
{
    public abstract void Setup(SceneRuntimeLoadDataCell cellBase);
}
