/*
 * Checks the "Target" variable of an entity's behavior tree every frame and plays a clip at the
 * entity's position when a target is found, lost or swapped for another. The variable is looked up
 * once on first enable, and its value then becomes the baseline, so a target already set at that
 * moment makes no sound.
 */
using UnityEngine;

public class EntityTargetAudioManager : PoolSpawnedMonoBehaviour
{
    [Header("Editor")] public EntityBehaviorTree Tree;

    [Header("Runtime")] public SharedTargetInterface Target;
    public TargetInterface LastTarget;

    [Header("Audio Data")] public AudioClipPlayData TargetFoundAudioPlayData;
    public AudioClipPlayData TargetChangedAudioPlayData;
    public AudioClipPlayData TargetLostAudioPlayData;

    private Transform _cachedTransform;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        _cachedTransform = transform;
        Target = (SharedTargetInterface) Tree.GetVariable("Target");
        LastTarget = Target.Value;
    }

    private void LateUpdate()
    {
        var current = Target.Value;

        if (LastTarget != current)
        {
            // A change fits exactly one of the three cases: null to set, set to null, or one
            // target to another, compared by reference. Each clip is optional, and an unassigned
            // one only skips that sound.
            if (LastTarget == null && current != null && TargetFoundAudioPlayData)
            {
                TargetFoundAudioPlayData.PlayClip(_cachedTransform.position);
            }
            if (LastTarget != null && current == null && TargetLostAudioPlayData)
            {
                TargetLostAudioPlayData.PlayClip(_cachedTransform.position);
            }
            if (LastTarget != null && current != null && TargetChangedAudioPlayData)
            {
                TargetChangedAudioPlayData.PlayClip(_cachedTransform.position);
            }

            // The baseline moves on even when no clip played, so each change is handled once.
            LastTarget = current;

        }
    }

    private void OnDestroy()
    {
        Tree = null;
        LastTarget = null;
        Target = null;
        TargetFoundAudioPlayData = null;
        TargetChangedAudioPlayData = null;
        TargetLostAudioPlayData = null;
    }
}
