/*
 * Drives an EntityWeaponSystemManager through a list of phases, each waiting a start delay,
 * pressing or releasing the trigger, then waiting an end delay. StartExecution stops any earlier
 * run and starts a coroutine by name. That coroutine first replaces negative delays with 1 and
 * caches a WaitForSeconds per phase, then optionally waits InitialDelayOnce, then runs Iterations
 * passes over the list. Unless Loop is set, odd passes walk the list backwards with each phase's
 * waits swapped, giving a ping-pong. IsExecuting is true while the coroutine runs and is cleared
 * by StopExecution, by OnDisable, or when the coroutine finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent ( typeof(EntityWeaponSystemManager) )]
public class PhasedWeaponSystemTween : MonoBehaviour
{
    public bool Loop = false;
    public float InitialDelayOnce;
    public float InitialDelay;
    public float EndDelay;
    /// <summary>
    /// These are created on the coroutine's first run and reused, so later edits to
    /// InitialDelayOnce, InitialDelay or EndDelay do not change the waits.
    /// </summary>
    WaitForSeconds WaitInitialDelayOnce;
    WaitForSeconds WaitInitialDelay;
    WaitForSeconds WaitEndDelay;
    EntityWeaponSystemManager myWeaponSystem;

    [Header("Setup Settings")]
    public bool StartTweenOnEnable = true;
    
    /// <summary>
    /// Zero or less makes the pass loop run without end.
    /// </summary>
    [Header("Tween settings")]
    public int Iterations = 1;

    /// <summary>
    /// StopExecution only calls StopCoroutine when this is true.
    /// </summary>
    [Header("Inner State - DO NOT CHANGE!")]
    public bool IsExecuting = false;

    [Header("Shooting Data")]
    public List<ShootingPhase> ShootingData = new List<ShootingPhase>();
    [System.Serializable]
    public class ShootingPhase
    {
        public float StartDelay;
        public ShootingAction Action;
        public float EndDelay;

        /// <summary>
        /// These are filled once per phase from its delays and reused on every later run, so
        /// editing a delay afterwards has no effect on them.
        /// </summary>
        [HideInInspector]
        public WaitForSeconds StartWait;
        [HideInInspector]
        public WaitForSeconds EndWait;
    }


    public enum ShootingAction
    {
        StartShooting,
        StopShooting
    }

    void Awake()
    {
        myWeaponSystem = GetComponent<EntityWeaponSystemManager>();
    }

    void OnEnable()
    {
        if (StartTweenOnEnable)
            StartExecution();
    }

    private void OnDisable()
    {
        IsExecuting = false;
    }

    [ContextMenu("Start Execution")]
    public void StartExecution()
    {
        // Stopping first keeps two copies of the coroutine from running at once.
        StopExecution();
        if (ShootingData.Count <= 0)
            Debug.LogWarning("No ShootingData");
        else
            StartCoroutine("ShootingPhasesCoroutine");
    }

    public void StopExecution()
    {
        if (IsExecuting)
        {
            StopCoroutine("ShootingPhasesCoroutine");
            IsExecuting = false;
        }
    }

    public void ResetExecution()
    {
        StopExecution();
        myWeaponSystem.ReleaseTrigger();
    }

    IEnumerator ShootingPhasesCoroutine()
    {
        IsExecuting = true;

        //Cache wait instructions
        for (int i = 0; i < ShootingData.Count; i++)
        {
            ShootingPhase item = ShootingData[i];

            // The corrected value is written back into the phase, so it persists after this run.
            if (item.StartDelay < 0)
            {
                Debug.LogWarning("Start delay of " + i + " phase is invalid (<0), setting to 1 from code!", this.gameObject);
                item.StartDelay = 1;
            }

            if(item.EndDelay < 0)
            {
                Debug.LogWarning("End delay of " + i + " phase is invalid (<0), setting to 1 from code!", this.gameObject);
                item.EndDelay = 1;
            }

            if(item.StartWait == null)
                item.StartWait = new WaitForSeconds(item.StartDelay);
            if(item.EndWait == null)
                item.EndWait = new WaitForSeconds(item.EndDelay);
        }

        // This wait happens once per StartExecution, before the first pass, not once per
        // iteration.
        if(InitialDelayOnce > 0)
        {
            if(WaitInitialDelayOnce == null)
                WaitInitialDelayOnce = new WaitForSeconds(InitialDelayOnce);
            yield return WaitInitialDelayOnce;
        }
        
        if(WaitInitialDelay == null)
            WaitInitialDelay = new WaitForSeconds(InitialDelay);
        if(WaitEndDelay == null)
            WaitEndDelay = new WaitForSeconds(EndDelay);

        // With Iterations at 0 or below the condition is always true, so passes repeat until
        // stopped.
        for (int iteration = 0; iteration < Iterations || Iterations <= 0; iteration++)
        {
            // With Loop false, iteration 0 runs forward, 1 backward, 2 forward, and so on; with
            // Loop true every pass runs forward.
            bool forward = Loop || (iteration % 2) == 0;
            
            for (int i = forward ? 0 : ShootingData.Count - 1; forward ? i < ShootingData.Count : i >= 0; i += forward ? 1 : -1)
            {
                ShootingPhase sd = ShootingData[i];

                // Each forward pass opens with InitialDelay before the first phase.
                if(forward && i == 0)
                    yield return WaitInitialDelay;
                
                // Backward passes mirror the timing: for phases A and B, a forward pass waits
                // InitialDelay, A.Start, A action, A.End, B.Start, B action, B.End, EndDelay; the
                // backward pass waits B.End, B action, B.Start, A.End, A action, InitialDelay.
                float preDelay = forward ? sd.StartDelay : sd.EndDelay;
                WaitForSeconds preWait = forward ? sd.StartWait : sd.EndWait;
                WaitForSeconds postWait = forward ? sd.EndWait : sd.StartWait;

                // A zero pre-delay skips the wait entirely.
                if(preDelay > 0)
                    yield return preWait;
                
                //Execute operation
                if(sd.Action == ShootingAction.StartShooting)
                    myWeaponSystem.PressTrigger();
                else
                    myWeaponSystem.ReleaseTrigger();
                
                if(!forward)
                {
                    // On a backward pass the first phase's start wait is replaced by InitialDelay.
                    if(i > 0)
                        yield return postWait;
                    else
                        yield return WaitInitialDelay;
                }
                else
                {
                    yield return postWait;
                    // EndDelay follows only the last phase of a forward pass.
                    if(i == ShootingData.Count - 1)
                        yield return WaitEndDelay;
                }
            }
        }

        // This is reached only when Iterations is positive and all passes have finished.
        IsExecuting = false;
    }
}
