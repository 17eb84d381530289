/*
 * Context-menu test that stores and logs the cell ID computed for this object's position.
 */
using UnityEngine;

public class Test_GalaxyHexGridPointID : MonoBehaviour
{
    public Point2Int P;

    [ContextMenu("Test")]
    void Test()
    {
        P = CellUtilities.GetCellIDForPosition(transform.position);
        Debug.Log(P.ToString());
    }
}
