/*
 * Copies every tween setting and the phase list from one PhasedTweenRotation to another. The
 * instance method uses the two inspector fields, and the static overload takes both components as
 * arguments. The destination gets a new list holding the source's phases, so adding or removing
 * phases on one component later does not change the other's list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CopyPhasedTweenRotation : MonoBehaviour {
    public PhasedTweenRotation RSource;
    public PhasedTweenRotation RDestination;

    public void Copy()
    {
        RDestination.CacheInEnable = RSource.CacheInEnable;
        RDestination.ResetInEnable = RSource.ResetInEnable;
        RDestination.StartInEnable = RSource.StartInEnable;
        RDestination.Loop = RSource.Loop;
        RDestination.IsLocal = RSource.IsLocal;
        RDestination.Iterations = RSource.Iterations;
        RDestination.InitialDelayOnce = RSource.InitialDelayOnce;
        RDestination.ResetAngleToInitialOnGlobalLoop = RSource.ResetAngleToInitialOnGlobalLoop;
        RDestination.InitialRotation = RSource.InitialRotation;
        // The new list is built from the source list's current elements. Only the list container
        // is separate from the source.
        RDestination.RotationData = new List<PhasedTweenRotation.RotationPhase>(RSource.RotationData);
    }

    /// <summary>
    /// Static overload with the same body, for callers that have no CopyPhasedTweenRotation
    /// component.
    /// </summary>
    public static void Copy(PhasedTweenRotation RSource, PhasedTweenRotation RDestination)
    {
        RDestination.CacheInEnable = RSource.CacheInEnable;
        RDestination.ResetInEnable = RSource.ResetInEnable;
        RDestination.StartInEnable = RSource.StartInEnable;
        RDestination.Loop = RSource.Loop;
        RDestination.IsLocal = RSource.IsLocal;
        RDestination.Iterations = RSource.Iterations;
        RDestination.InitialDelayOnce = RSource.InitialDelayOnce;
        RDestination.ResetAngleToInitialOnGlobalLoop = RSource.ResetAngleToInitialOnGlobalLoop;
        RDestination.InitialRotation = RSource.InitialRotation;
        RDestination.RotationData = new List<PhasedTweenRotation.RotationPhase>(RSource.RotationData);
    }
}
