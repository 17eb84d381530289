/*
 * Runs a boss's laser generators. On Start, each generator gets a firing point under its shield
 * and a listener on its health stat. A generator that falls to half health or less starts firing.
 * Once every generator is at or below half, ChangeMode spawns explosions, plays the phase-change
 * animation, stops the lasers and swaps each surviving generator's firing point for the broken
 * variant. OnDisable stops all coroutines and detaches the health listeners.
 */
using System;
using UnityEngine;
using StatSystem;
using System.Collections;
using System.Collections.Generic;

public class BossLaserManager : MonoBehaviour
{
    /// <summary>
    /// Holds one generator's data; the hidden fields are filled by SetupGenerator and later read by
    /// the health listener and the shooting coroutines.
    /// </summary>
    [Serializable]
    public class GeneratorDefinition
    {
        public DestroyableStatEntity GeneratorEntity;
        public GameObject LaserShieldGameObject;
        [HideInInspector] public GameObject LaserFiringPoint;
        [HideInInspector] public Collider2D Collider;
        [HideInInspector] public Animator GeneratorAnimator;
        [HideInInspector] public Coroutine TempoCoroutine;
        [HideInInspector] public StatSystem.ConsumableStat HealthStat;
    }

    public TargetInterface BossInterface;
    public Vector2 RandomizedShootingPeriod;
    /// <summary>
    /// This is the number of seconds between the start clip and laser activation, and between laser
    /// deactivation and the end clip.
    /// </summary>
    public float ShootingAnimationBuffer;
    public float ShootingTime;
    public string ChangePhaseAnimationName = "Purple_Galaxy_Boss_Angry_Animation";

    public Animator BossAnimator;
    public GameObject LaserFiringPoint;
    public GameObject LaserBrokenFiringPoint;
    /// <summary>
    /// This is the local offset of the instantiated firing point relative to its shield;
    /// LaserOffsetRotation is applied as Euler angles in the same space.
    /// </summary>
    public Vector3 LaserOffsetPosition;
    public Vector3 LaserOffsetRotation;

    public List<GeneratorDefinition> Generators = new List<GeneratorDefinition>();

    public AudioClipPlayData OnStartShootingACPD;
    public AudioClipPlayData OnEndShootingACPD;
    public string StartShootingAnimationName;
    public string StopShootingAnimationName;

    public GameObject DestroyExplosion;

    private void Start()
    {
        foreach(var gd in Generators)
        {
            // Must run before any health change arrives, because OnHealthChanged and the shooting
            // coroutines read HealthStat, GeneratorAnimator and LaserFiringPoint set here.
            SetupGenerator(gd);
        }
    }

    private void SetupGenerator(GeneratorDefinition gd)
    {
        var shieldTransofrm = gd.LaserShieldGameObject.transform;
        //instantiate laser firing point prefab
        var laserFpTransform = GameObject.Instantiate(LaserFiringPoint, shieldTransofrm).transform;
        gd.LaserFiringPoint = laserFpTransform.gameObject;
        // The firing point prefab must have a SelfFireComponentWeaponSystem in its children, whose
        // Owner becomes the boss interface.
        gd.LaserFiringPoint.GetComponentInChildren<SelfFireComponentWeaponSystem>().Owner = BossInterface;
        laserFpTransform.localPosition = LaserOffsetPosition;
        laserFpTransform.localRotation = Quaternion.Euler(LaserOffsetRotation);

        gd.GeneratorAnimator = shieldTransofrm.GetComponentInChildren<Animator>();
        gd.Collider = gd.GeneratorEntity.GetComponentInChildren<Collider2D>();
        // The health stat must be a ConsumableStat; otherwise the cast yields null and the next
        // line throws.
        gd.HealthStat = gd.GeneratorEntity.GetStatOfType(StatType.Health) as StatSystem.ConsumableStat;
        gd.HealthStat.OnCurrentValueChanged.AddListener(OnHealthChanged);
    }

    private void OnHealthChanged(StatSystem.ConsumableStat stat, float oldValue, float newValue)
    {
        // Compares the ratio against FinalValue: with FinalValue 100, a drop to 51 returns here,
        // while 50 or below continues.
        if(newValue / stat.FinalValue > 0.5f)
        {
            return;
        }

        // Unsubscribing makes the half-health handling run only once per generator, even if its
        // health keeps dropping.
        stat.OnCurrentValueChanged.RemoveListener(OnHealthChanged);

        //check if other generators are also at the same health
        bool didAllFalled = true;
        // Every generator is checked, including this one, so the mode change waits for the last
        // one to cross half health.
        for(int a = 0; a < Generators.Count; a++)
        {
            var hs = Generators[a].HealthStat;
            if(hs.CurrentValue/hs.FinalValue > 0.5f)
            {
                didAllFalled = false;
                break;
            }
        }

        //if all, change state,
        if(didAllFalled)
        {
            StartCoroutine(ChangeMode());
        }
        //else, let this one continue
        else
        {
            for(int a = 0; a < Generators.Count; a++)
            {
                if(Generators[a].HealthStat == stat)
                {
                    // Only the generator that just crossed the threshold starts firing.
                    // StartShooting ends once the laser is on, so the laser stays active until
                    // ChangeMode calls StopShooting for it.
                    Generators[a].TempoCoroutine = StartCoroutine(StartShooting(Generators[a]));
                }
            }
        }
    }

    private IEnumerator ChangeMode()
    {
        CameraShakeManager.Instance.StartShake("Explosion");
        foreach (var gd in Generators)
        {
            if (gd.GeneratorEntity)
            {
                Utilities.Pool.Instance.Spawn(DestroyExplosion.transform,
                    gd.GeneratorEntity.transform.position, Quaternion.identity, gd.GeneratorEntity.transform);
            }
        }

        CameraShakeManager.Instance.StartShake("ExplosionBig");

        //play animation
        BossAnimator.Play(ChangePhaseAnimationName);
        // Lets the phase-change animation play for one second before the lasers are shut down.
        yield return new WaitForSeconds(1);

        //stop shooting on all generators with a running routine
        for (int a = 0; a < Generators.Count; a++)
        {
            if (Generators[a].TempoCoroutine != null)
            {
                // Each StopShooting is awaited in turn, so every firing generator adds
                // ShootingAnimationBuffer seconds before the firing points are swapped.
                yield return StopShooting(Generators[a]);
            }
        }
        for(int a = 0; a < Generators.Count; a++)
        {
            if (Generators[a].GeneratorEntity)
            {
                // The broken firing point is placed at the generator's own origin rather than at
                // the shield offset.
                GameObject.Destroy(Generators[a].LaserFiringPoint);
                Generators[a].LaserFiringPoint = GameObject.Instantiate(LaserBrokenFiringPoint, Vector3.zero, Quaternion.identity,
                    Generators[a].GeneratorEntity.transform);
                var laserFpTransform = Generators[a].LaserFiringPoint.transform;
                laserFpTransform.localPosition = Vector3.zero;
                laserFpTransform.localRotation = Quaternion.identity;
                Generators[a].LaserFiringPoint.GetComponentInChildren<SelfFireComponentWeaponSystem>().Owner = BossInterface;
            }
        }
    }

    private void StartTempoRoutines()
    {
        for(int a = 0; a < Generators.Count; a++)
        {
            Generators[a].TempoCoroutine = StartCoroutine(TempoRoutine(Generators[a]));
        }
    }

    /// <summary>
    /// Cycles endlessly for one generator: stop, idle for a random period, start, then fire for
    /// ShootingTime seconds.
    /// </summary>
    private IEnumerator TempoRoutine(GeneratorDefinition gd)
    {
        while(true)
        {
            yield return StopShooting(gd);
            yield return new WaitForSeconds(RandomizedShootingPeriod.Random());
            yield return StartShooting(gd);
            yield return new WaitForSeconds(ShootingTime);
        }
    }

    private IEnumerator StartShooting(GeneratorDefinition gd)
    {
        if(gd.GeneratorEntity != null && gd.GeneratorEntity.IsAlive)
        {
            // The override is raised before the wind-up delay and stays raised until StopShooting
            // clears it.
            gd.GeneratorEntity.IsInvulnerableOverride = true;
        }
        OnStartShootingACPD.PlayClip(gd.GeneratorAnimator.transform.position);
        yield return new WaitForSeconds(ShootingAnimationBuffer);
        // Alive is checked again because the generator may have died during the delay.
        if(gd.GeneratorEntity != null && gd.GeneratorEntity.IsAlive)
        {
            gd.LaserFiringPoint.SetActive(true);
        }
    }

    private IEnumerator StopShooting(GeneratorDefinition gd)
    {
        // The firing point is checked as well, since ChangeMode destroys and replaces it.
        if (gd.GeneratorEntity != null && gd.GeneratorEntity.IsAlive && gd.LaserFiringPoint)
        {
            gd.LaserFiringPoint.SetActive(false);
        }
        
        yield return new WaitForSeconds(ShootingAnimationBuffer);
        OnEndShootingACPD.PlayClip(gd.GeneratorAnimator.transform.position);
        if (gd.GeneratorEntity != null && gd.GeneratorEntity.IsAlive)
        {
            gd.GeneratorEntity.IsInvulnerableOverride = false;
        }
    }

    private void RemoveListeners()
    {
        for(int a = 0; a < Generators.Count; a++)
        {
            var stat = Generators[a].GeneratorEntity.GetStatOfType(StatType.Health) as StatSystem.ConsumableStat;
            stat.OnCurrentValueChanged.RemoveListener(OnHealthChanged);
        }
    }

    private void OnDisable()
    {
        for (int a = 0; a < Generators.Count; a++)
        {
            if (Generators[a].TempoCoroutine != null)
            {
                StopCoroutine(Generators[a].TempoCoroutine);
            }
        }

        // StopAllCoroutines also ends ChangeMode and any StartShooting or StopShooting still
        // running, which the loop above does not reach.
        StopAllCoroutines();

        RemoveListeners();
    }
}
