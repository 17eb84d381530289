/*
 * Spawns floating text at a target for manual testing: each Space press spawns Count copies
 * through the world-space floating text manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestWorldSpaceFloatingText : MonoBehaviour
{
    public Transform TargetTransform;
    public int Count = 1;
    public string Text = "Text";
    public bool UseRandomPositioning;
    public float OverrideDuration = -1f;
    public bool UseCustomStartColor;
    public Color CustomColor = Color.white;
    public bool UseCustomPositionOffset;
    public Vector3 PositionOffset;

    void Start()
    {
        if (TargetTransform == null)
        {
            // Defaults the target to this object when none is assigned.
            TargetTransform = transform;
        }
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
			for(int i = 0; i < Count; i++)
			{
				// Passes the random-position flag and override duration straight through to each
				// spawn.
				WorldSpaceFloatingTextManager.Instance.SpawnText(TargetTransform, true, Text, false, UseRandomPositioning, OverrideDuration);
			}
        }
    }
}
