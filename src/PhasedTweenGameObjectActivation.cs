/*
 * Switches Target on and off through a list of phases run by one coroutine, with each phase
 * waiting its start and end delays around the switch. On spawn enable it can cache the initial
 * state, reset and start, in that order. Loop makes every iteration run forward; otherwise
 * iterations alternate forward and backward. Iterations of 0 or less repeat forever.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhasedTweenGameObjectActivation : PhasedTweenAbstract
{
    [Header("Target Game Object")]
    public GameObject Target;
    public bool Loop;
    public float InitialDelayOnce;
    /// <summary>
    /// Created once and reused on later runs.
    /// </summary>
    private WaitForSeconds _waitInitialDelayOnce;
    public bool ResetActivationOnForwardLoopStart;
    [Header("Setup Settings")]
    public bool CacheInEnable = true;
    public bool ResetInEnable = true;
    public bool StartInEnable = true;
    [Header("Tween settings")]
    public int Iterations = 1;
    public bool InitialActiveState = true;
    [Header("Data")]
    public List<GameObjectActivationPhase> GameObjectActivationData = new List<GameObjectActivationPhase>();

    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();
        if (CacheInEnable)
        {
            Cache();
        }
        if (ResetInEnable)
        {
            ResetExecution();
        }
        if (StartInEnable)
        {
            StartExecution();
        }
    }

    protected override void OnEachDisable()
    {
        base.OnEachDisable();
        IsExecuting = false;
    }

    [ContextMenu("Start Execution")]
    public override void StartExecution()
    {
        // Stopping first ensures only one coroutine runs. The coroutine is started by name so that
        // StopCoroutine can stop it by the same name.
        StopExecution();
        if (GameObjectActivationData.Count > 0)
        {
            StartCoroutine("ShootingPhasesCoroutine");
        }else
        {
            Debug.LogWarning("No ShootingData");
        }
    }

    public override void StopExecution()
    {
        if (IsExecuting)
        {
            StopCoroutine("ShootingPhasesCoroutine");
            IsExecuting = false;
        }
    }

    IEnumerator ShootingPhasesCoroutine()
    {
        IsExecuting = true;
        // Negative delays are forced to 1. Each wait object is created only while it is still
        // null, so a delay edited after the first run keeps its old wait time.
        for (int i = 0; i < GameObjectActivationData.Count; i++)
        {
            var phase = GameObjectActivationData[i];
            if (phase.StartDelay < 0)
            {
                Debug.LogWarning("Start delay of " + i + " phase is invalid (<0), setting to 1 from code!", gameObject);
                phase.StartDelay = 1;
            }
            if (phase.EndDelay < 0)
            {
                Debug.LogWarning("End delay of " + i + " phase is invalid (<0), setting to 1 from code!", gameObject);
                phase.EndDelay = 1;
            }
            if(phase.StartDelay > 0 && phase.StartWait == null)
            {
                phase.StartWait = new WaitForSeconds(phase.StartDelay);
            }
            if (phase.EndDelay > 0 && phase.EndWait == null)
            {
                phase.EndWait = new WaitForSeconds(phase.EndDelay);
            }
        }

        if(InitialDelayOnce > 0)
        {
            if (_waitInitialDelayOnce == null)
            {
                _waitInitialDelayOnce = new WaitForSeconds(InitialDelayOnce);
            }
            yield return _waitInitialDelayOnce;
        }

        int count = 0;
        while(count < Iterations || Iterations <= 0)
        {
            // With Loop false and Iterations 3, the passes run forward, backward, forward.
            bool forward = (Loop || count % 2 == 0);
            if(forward && ResetActivationOnForwardLoopStart)
            {
                // Restores the cached state before each forward pass, so every forward run starts
                // from the same state.
                Target.SetActive(InitialActiveState);
            }
            for(
                int i = forward ? 0 : GameObjectActivationData.Count-1;
                forward ? i < GameObjectActivationData.Count : i >=0;
                i += forward ? 1 : -1
                )
            {
                var phase = GameObjectActivationData[i];

                // On a backward pass the delays swap places, with the end delay before the switch
                // and the start delay after it, mirroring the forward timing.
                if (forward && phase.StartDelay > 0)
                {
                    yield return phase.StartWait;
                }
                if (!forward && phase.EndDelay > 0)
                {
                    yield return phase.EndWait;
                }
                Target.SetActive(GameObjectActivationData[i].SetActive);
                if (!forward && phase.StartDelay > 0)
                {
                    yield return phase.StartWait;
                }
                if (forward && phase.EndDelay > 0)
                {
                    yield return phase.EndWait;
                }
            }
            count++;
        }
        // Reached only when Iterations is positive, because the loop never ends otherwise.
        IsExecuting = false;
    }

    [System.Serializable]
    public class GameObjectActivationPhase
    {
        public float StartDelay;
        public float EndDelay;
        [HideInInspector]
        public WaitForSeconds StartWait;
        [HideInInspector]
        public WaitForSeconds EndWait;
        public bool SetActive = true;
    }

    /// <summary>
    /// Records Target's own active flag. This is the state restored at the start of forward passes
    /// when ResetActivationOnForwardLoopStart is set.
    /// </summary>
    public override void Cache()
    {
        InitialActiveState = Target.activeSelf;
    }

    /// <summary>
    /// Only stops the coroutine; Target's active state is left as it is.
    /// </summary>
    public override void ResetExecution()
    {
        StopExecution();
    }
}
