/*
 * Serializable split settings: a bullet event, a float value, a firing shape and a prefab, left
 * empty for the default.
 */
using UnityEngine;
using DallaTec;

[System.Serializable]
public struct SplitDefinition {
	public BulletEventType Event;
	[ConditionalHide("Event", true, new int[] { 2 })]
	public float Value;
	public BaseFiringShapeDefinition SplitShape;
	[Tooltip("Leave empty to use default.")]
	public Transform SplitPrefab;
}
