/*
 * Trigger effect that asks AudioRuntimeManager to transition to the snapshot named by SnapshotID
 * over TransitionDuration seconds, ignoring the triggering object.
 */
using Belvaren.Systems.TriggerEffect;
using UnityEngine;

public class AudioTransitionToSnapshotEffect : AbstractEffect
{
    public string SnapshotID = string.Empty;
    public float TransitionDuration = 0.5f;

    [ContextMenu("Execute Transition")]
    public void ExecuteTransition()
    {
        AudioRuntimeManager.Instance.ExecuteTransitionToSnapshot(SnapshotID, TransitionDuration);
    }

    public override void Trigger(GameObject gameObject)
    {
        ExecuteTransition();
    }
}
