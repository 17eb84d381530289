/*
 * Drives the cosmetic side of a bullet from its stats and events. Initialize switches looping
 * renderer activators on or off according to the bullet's pool component IDs and its homing,
 * pierce, split, bounce and knockback settings, then scales and tints the default graphics by the
 * damage modifier. The bullet's event calls (Damage, Pierce, Bounce, Split, homing found or lost)
 * spawn one-shot prefabs through the shared pool at the bullet and stop loops that have run their
 * course. Detonate hides the default graphics and turns the loops off, while OnFirstEnableCustom
 * sets up the stored factors and colorer caches that Initialize compares against.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Pool = Utilities.Pool;

[RequireComponent(typeof(AbstractBullet))]
public class AbstractBulletVisualModifier : PoolSpawnedMonoBehaviour
{
    /// <summary>
    /// Filled by Reset with the required sibling AbstractBullet; every stat read and spawn position
    /// below goes through it.
    /// </summary>
    public AbstractBullet MyBullet;

    /// <summary>
    /// Loop activators are switched in Initialize and turned off in DetonateHandling; each Once
    /// prefab is spawned through the pool at its matching event, and an unassigned field simply
    /// skips that effect.
    /// </summary>
    [Header("Homing Graphics")]
    public RendererActivator HomingableLoopRA;
    public RendererActivator HomingHasTargetLoopRA;
    public Transform HomingGetTargetOncePrefab;
    public Transform HomingLoseTargetOncePrefab;

    [Header("Pierce Graphics")]
    public RendererActivator PiercableLoopRA;
    public Transform PierceOncePrefab;

    [Header("Splitting Graphics")]
    public RendererActivator SplittableLoopRA;
    public Transform SplitOncePrefab;
    public Transform SplitOnceLifetimePrefab;

    [Header("Bounce Graphics")]
    public RendererActivator BouncableLoopRA;
    public Transform BounceOncePrefab;

    [Header("Knockback Graphics")]
    public RendererActivator KnockbackableEnemyLoopRA;
    public Transform KnockbackEnemyOncePrefab;
    public Transform KnockbackOwnerOncePrefab;

    [Header("Default Graphics")]
    public List<GameObject> DefaultGraphicsGameObjects = new List<GameObject>();
    public List<RendererScaler> DefaultGraphicsScalers = new List<RendererScaler>();
    public List<RendererColorer> DefaultGraphicsColorers = new List<RendererColorer>();

    /// <summary>
    /// When true, the homingable loop is stopped while a target is held and reactivated when it is
    /// lost.
    /// </summary>
    public bool StopHomingableLoopWhileHasTarget = true;
    
    /// <summary>
    /// Each entry ties a component ID to activators: Initialize activates them when the pool of the
    /// bullet passed in lists that ID, and deactivates them otherwise.
    /// </summary>
    public List<StringRAPair> RAByComponentIDList = new List<StringRAPair>();
    
    /// <summary>
    /// Last factors applied to the scalers and colorers; the setters skip all work when a new
    /// factor is approximately equal to these.
    /// </summary>
    protected float _defaultGraphicsScale = 1;
    protected float _defaultGraphicsColorFactor = 1;

    /// <summary>
    /// Unity editor callback run when the component is added or reset, pre-filling MyBullet.
    /// </summary>
    private void Reset()
    {
        MyBullet = GetComponent<AbstractBullet>();
    }

    /// <summary>
    /// Resets both stored factors to 1, so a first Initialize with a modifier of 1 leaves the
    /// graphics untouched, and lets each colorer cache its state before any factor is applied.
    /// </summary>
    public void OnFirstEnableCustom()
    {
        _defaultGraphicsScale = 1;
        _defaultGraphicsColorFactor = 1;

        for (int i = 0; i < DefaultGraphicsColorers.Count; i++)
        {
            DefaultGraphicsColorers[i].Cache();
        }
    }
    public virtual void Initialize(AbstractBullet bullet)
    {
        HashSet<string> idHash = bullet.MyPool.ComponentIDs;
        for (int i = 0; i < RAByComponentIDList.Count; i++)
        {
            var pair = RAByComponentIDList[i];
            if (idHash.Contains(pair.ComponentID))
            {
                for (int j = 0; j < pair.RendererActivators.Count; j++)
                {
                    pair.RendererActivators[j].Activate();
                }
            }
            else
            {
                for (int j = 0; j < pair.RendererActivators.Count; j++)
                {
                    // Activators already deactivated are skipped, here and in every loop branch
                    // below.
                    if (!pair.RendererActivators[j].IsDeactivated)
                    {
                        pair.RendererActivators[j].Deactivate();
                    }
                }
            }
        }
        
        // Every effect loop follows one pattern: activate when its stat is on, otherwise
        // deactivate unless already off; the Unity bool check treats an unassigned or destroyed
        // activator as absent.
        if (MyBullet.Stats.DoUseHoming)
        {
            if (HomingableLoopRA)
            {
                HomingableLoopRA.Activate();
            }
        }
        else
        {
            if (HomingableLoopRA && !HomingableLoopRA.IsDeactivated)
            {
                HomingableLoopRA.Deactivate();
            }
        }

        if (MyBullet.Stats.GetPiercingDefinition().PierceCount > 0)
        {
            if (PiercableLoopRA)
            {
                PiercableLoopRA.Activate();
            }
        }
        else
        {
            if (PiercableLoopRA && !PiercableLoopRA.IsDeactivated)
            {
                PiercableLoopRA.Deactivate();
            }
        }

        var splits = MyBullet.Stats.GetSplits();
        // GetSplits may return null, which is handled like an empty list.
        if (splits != null && splits.Count > 0)
        {
            if (SplittableLoopRA)
            {
                SplittableLoopRA.Activate();
            }
        }
        else
        {
            if (SplittableLoopRA && !SplittableLoopRA.IsDeactivated)
            {
                SplittableLoopRA.Deactivate();
            }
        }

        if (MyBullet.Stats.GetBounceDefinition().BounceTimes > 0)
        {
            if (BouncableLoopRA)
            {
                BouncableLoopRA.Activate();
            }
        }
        else
        {
            if (BouncableLoopRA && !BouncableLoopRA.IsDeactivated)
            {
                BouncableLoopRA.Deactivate();
            }
        }

        if (MyBullet.Stats.TargetKnockback > 0)
        {
            if (KnockbackableEnemyLoopRA)
            {
                KnockbackableEnemyLoopRA.Activate();
            }
        }
        else
        {
            if (KnockbackableEnemyLoopRA && !KnockbackableEnemyLoopRA.IsDeactivated)
            {
                KnockbackableEnemyLoopRA.Deactivate();
            }
        }

        // Owner knockback has no loop, only a one-shot effect spawned at MyKnockbackPosition on
        // each Initialize.
        if (MyBullet.Stats.OwnerKnockback > 0 && KnockbackOwnerOncePrefab)
        {
            Pool.Instance.Spawn(KnockbackOwnerOncePrefab, MyKnockbackPosition(), MyBullet.MyTransform.rotation, null);
        }

        // The damage modifier drives both size and colour: a modifier of 1.5 calls SetScale(1.5)
        // and SetColorFactor(1.5), and a later Initialize with 1 resets both because the stored
        // factor differs.
        float scale = MyBullet.CurrentDamageModifier;
        SetDefaultGraphicsScale(scale);
        SetDefaultGraphicsColor(scale);

        // Default graphics are shown last, after their scale and colour are set.
        ListExtension.GameObjectSetActive(DefaultGraphicsGameObjects, true);
    }

    /// <summary>
    /// Applies factor only when it differs from the stored one; a factor of about 1 restores the
    /// original through ResetScale instead of scaling by 1.
    /// </summary>
    private void SetDefaultGraphicsScale(float factor)
    {
        if (Mathf.Approximately(_defaultGraphicsScale, factor))
        {
            return;
        }
        _defaultGraphicsScale = factor;
        if (!Mathf.Approximately(factor, 1))
        {
            for (int i = 0; i < DefaultGraphicsScalers.Count; i++)
            {
                DefaultGraphicsScalers[i].SetScale(factor);
            }
        }
        else
        {
            for (int i = 0; i < DefaultGraphicsScalers.Count; i++)
            {
                DefaultGraphicsScalers[i].ResetScale();
            }
        }
    }
    /// <summary>
    /// Same scheme as SetDefaultGraphicsScale for the colorers: a factor near 1 calls ResetColor,
    /// any other calls SetColorFactor.
    /// </summary>
    private void SetDefaultGraphicsColor(float factor)
    {
        if (Mathf.Approximately(_defaultGraphicsColorFactor, factor))
        {
            return;
        }
        _defaultGraphicsColorFactor = factor;
        if (!Mathf.Approximately(factor, 1))
        {
            for (int i = 0; i < DefaultGraphicsColorers.Count; i++)
            {
                DefaultGraphicsColorers[i].SetColorFactor(factor);
            }
        }
        else
        {
            for (int i = 0; i < DefaultGraphicsColorers.Count; i++)
            {
                DefaultGraphicsColorers[i].ResetColor();
            }
        }
    }

    public void PostBulletUpdate(float deltaTime)
    {
    }

    /// <summary>
    /// Overrides can add to this; the base only runs DetonateHandling, which is protected so they
    /// can call it too.
    /// </summary>
    public virtual void Detonate()
    {
        DetonateHandling();
    }
    public virtual void PreDespawn()
    {

    }

    /// <summary>
    /// Hides default graphics and deactivates every loop without checking IsDeactivated; the homing
    /// pair is touched only when the bullet uses homing.
    /// </summary>
    protected void DetonateHandling()
    {
        ListExtension.GameObjectSetActive(DefaultGraphicsGameObjects, false);
        if (MyBullet.Stats.DoUseHoming)
        {
            if (HomingableLoopRA)
            {
                HomingableLoopRA.Deactivate();
            }
            if (HomingHasTargetLoopRA)
            {
                HomingHasTargetLoopRA.Deactivate();
            }
        }
        if (PiercableLoopRA)
        {
            PiercableLoopRA.Deactivate();
        }
        if (SplittableLoopRA)
        {
            SplittableLoopRA.Deactivate();
        }
        if (BouncableLoopRA)
        {
            BouncableLoopRA.Deactivate();
        }
        if (KnockbackableEnemyLoopRA)
        {
            KnockbackableEnemyLoopRA.Deactivate();
        }
    }

    /// <summary>
    /// Spawns the enemy knockback effect at the bullet for each damage dealt, only when the bullet
    /// has target knockback.
    /// </summary>
    public void Damage(IDamageReceiver damageReceiver)
    {
        if (MyBullet.Stats.TargetKnockback > 0 && KnockbackEnemyOncePrefab)
        {
            Pool.Instance.Spawn(KnockbackEnemyOncePrefab, MyBulletPosition(), MyBullet.MyTransform.rotation, null);
        }
    }

    public void Hit(Collider2D collider)
    {

    }
    /// <summary>
    /// Spawns the pierce effect on every pierce and stops the pierceable loop on the last one; with
    /// maxPierce 3 that happens when currentPierceCount reaches 3.
    /// </summary>
    public virtual void Pierce(int currentPierceCount, int maxPierce)
    {
        if (PierceOncePrefab)
        {
            Pool.Instance.Spawn(PierceOncePrefab, MyBulletPosition(), MyBullet.MyTransform.rotation, null);
        }

        if (currentPierceCount == maxPierce)
        {
            if (PiercableLoopRA)
            {
                PiercableLoopRA.Stop();
            }
        }
    }
    /// <summary>
    /// Same as Pierce for bounces: an effect each time, the loop stopped when currentBounceCount
    /// equals maxBounceCount.
    /// </summary>
    public void Bounce(int currentBounceCount, int maxBounceCount)
    {
        if (BounceOncePrefab)
        {
            Pool.Instance.Spawn(BounceOncePrefab, MyBulletPosition(), MyBullet.MyTransform.rotation, null);
        }

        if (currentBounceCount == maxBounceCount)
        {
            if (BouncableLoopRA)
            {
                BouncableLoopRA.Stop();
            }
        }
    }

    /// <summary>
    /// Lifetime splits use their own prefab, separate from the one Split spawns.
    /// </summary>
    public void LifetimeSplit()
    {
        if (SplitOnceLifetimePrefab)
        {
            Pool.Instance.Spawn(SplitOnceLifetimePrefab, MyBulletPosition(), MyBullet.MyTransform.rotation, null);
        }
    }
    public void Split()
    {
        if (SplitOncePrefab)
        {
            Pool.Instance.Spawn(SplitOncePrefab, MyBulletPosition(), MyBullet.MyTransform.rotation, null);
        }
    }

    /// <summary>
    /// Spawns the acquire effect, starts the has-target loop and, with
    /// StopHomingableLoopWhileHasTarget, stops the homingable loop; HomingTargetLost undoes these
    /// and spawns the lose effect last.
    /// </summary>
    public void HomingTargetFound(Transform target)
    {
        if (HomingGetTargetOncePrefab)
        {
            Pool.Instance.Spawn(HomingGetTargetOncePrefab, MyBulletPosition(), MyBullet.MyTransform.rotation, null);
        }
        if (HomingHasTargetLoopRA)
        {
            HomingHasTargetLoopRA.Activate();
        }
        if (StopHomingableLoopWhileHasTarget && HomingableLoopRA)
        {
            HomingableLoopRA.Stop();
        }
    }
    public void HomingTargetLost()
    {
        if (HomingHasTargetLoopRA)
        {
            HomingHasTargetLoopRA.Stop();
        }
        if (StopHomingableLoopWhileHasTarget && HomingableLoopRA)
        {
            HomingableLoopRA.Activate();
        }
        if (HomingLoseTargetOncePrefab)
        {
            Pool.Instance.Spawn(HomingLoseTargetOncePrefab, MyBulletPosition(), MyBullet.MyTransform.rotation, null);
        }
    }

    /// <summary>
    /// Every once-prefab except the owner knockback spawns here, so an override moves all of them
    /// together.
    /// </summary>
    public virtual Vector3 MyBulletPosition()
    {
        return MyBullet.MyTransform.position;
    }
    /// <summary>
    /// Spawn point used only for the owner knockback effect.
    /// </summary>
    public virtual Vector3 MyKnockbackPosition()
    {
        return MyBullet.MyTransform.position;
    }

    /// <summary>
    /// Serializable so the pairs can be edited as a list in the inspector.
    /// </summary>
    [System.Serializable]
    public class StringRAPair
    {
        public string ComponentID;
        public List<RendererActivator> RendererActivators = new List<RendererActivator>();
    }
}
