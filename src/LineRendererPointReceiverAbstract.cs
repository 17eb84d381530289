/*
 * Contract for components that are handed an array of line points through SetPoints.
 */
using UnityEngine;

public abstract class LineRendererPointReceiverAbstract : MonoBehaviour
{
	public abstract void SetPoints(Vector3[] points);
}
