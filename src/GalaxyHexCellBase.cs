/*
 * Shared base for cells, edges and vertices: a grid Id, a stored world position, a Transform
 * cached on first access, and situation registration that each subclass defines.
 */
using UnityEngine;

public abstract class GalaxyHexCellBase : MonoBehaviour
{
    [Header("Grid Data Generic")]
    public Point2Int Id;
    public Vector3 WorldPosition;
    private Transform _transform;
    public Transform Transform
    {
        get
        {
            if (_transform == null)
            {
                _transform = transform;
            }
            return _transform;
        }
    }
    public abstract void RegisterLoadedSceneSituationRuntimeData(SituationRuntimeData data);

    public virtual void DrawGizmos(){}
}
