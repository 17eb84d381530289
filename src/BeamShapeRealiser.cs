/*
 * Spawns beam bullets from a pool at firing points on this transform, then on each physics step
 * keeps every tracked beam pinned to its firing point and aimed along that point's angle plus the
 * spread it was fired with. Fire records each beam together with its parameter and spread offset,
 * and FixedUpdate reads that list. OnUpdate drops entries whose beams have finished. Assigning a
 * new pool first despawns the tracked beams that are still active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BeamShapeRealiser : BaseShapeRealiser
{
    /// <summary>
    /// One tracked beam: the parameter it was fired from, the random spread angle it was given, and
    /// the spawned instance.
    /// </summary>
    private struct InstanceData
    {
        public FireParameter Parameter;
        public float OffsetAngle;
        public BeamBehaviour Instance;
    }

    private List<InstanceData> _currentInstances = new List<InstanceData>();

    public override BulletFactory.BulletPool Pool
    {
        get { return base.Pool; }
        set
        {
            // Runs before the assignment, so active beams are despawned into the pool that spawned
            // them and not into the new one.
            ClearAll();
            base.Pool = value;
        }
    }

    private void ClearAll()
    {
        // Walks backwards and despawns only instances still active in the hierarchy, then empties
        // the list in one step.
        for (Int32 i = _currentInstances.Count - 1; i >= 0; i--)
        {
            if (_currentInstances[i].Instance.gameObject.activeInHierarchy)
            {
                Pool.Despawn(_currentInstances[i].Instance);
            }
        }

        _currentInstances.Clear();
    }

    public void ClearDone(Int32 fromIndex = 0)
    {
        for (Int32 i = _currentInstances.Count - 1; i >= fromIndex; i--)
        {
            // A lifetime factor of 1 or more marks a finished beam. Here it is only removed from
            // the list and is not despawned.
            if (_currentInstances[i].Instance.BeamLifetimeFactor >= 1f)
            {
                _currentInstances.RemoveAt(i);
            }
        }
    }

    public override FiringStatus OnUpdate(Single deltaTime)
    {
        FiringStatus currentStatus = base.OnUpdate(deltaTime);
        // Pruning happens only while the base reports Waiting, so finished beams stay in the list
        // while the base is firing.
        if (currentStatus == FiringStatus.Waiting)
        {
            ClearDone();
        }
        return currentStatus;
    }

    private void FixedUpdate()
    {
        for (Int32 i = 0; i < _currentInstances.Count; i++)
        {
            FireParameter fp = _currentInstances[i].Parameter;
            // The firing point is recomputed every step, so beams follow this transform as it
            // moves and rotates.
            Vector3 tmpFpLocalPos     = _transform.TransformPoint(fp.LocalPosition);
            Vector3 distanceBetwePoss = tmpFpLocalPos - _currentInstances[i].Instance.MyTransform.position;
            float tmpSqrMag = distanceBetwePoss.sqrMagnitude;
            // Only beams within 4 units of their firing point are snapped back and re-aimed,
            // because 4 squared is 16. Beams that are farther away are left where they are.
            if (tmpSqrMag < 16f)
            {
                Vector2 vec2 = (fp.LocalAngle + _currentInstances[i].OffsetAngle).AngleDegreesToNormalizedVector2();

                // The Vector2 is widened to a Vector4 with w = 0, so only the matrix's rotation
                // and scale apply, not its translation.
                vec2 = _transform.localToWorldMatrix * vec2;
                _currentInstances[i].Instance.MyTransform.position     = tmpFpLocalPos;
                _currentInstances[i].Instance.MyTransform.right = vec2;
            }
        } //for
    }

    public override void Fire(List<FireParameter> fps, Single damageModifier)
    {
        for (Int32 i = 0; i < fps.Count; i++)
        {
            Fire(fps[i], damageModifier);
        }
    }

    public void Fire(FireParameter fp, Single damageModifier)
    {

        // The same deviation is stored with the instance, so FixedUpdate keeps aiming the beam
        // with the spread it was fired with.
        float spawnAngleDev = _spreadAngle.NextGaussianLimited6Sigma();
        Vector3 uberPos  = _transform.TransformPoint(fp.LocalPosition);
        Vector2 spawnDir = (fp.LocalAngle + spawnAngleDev).AngleDegreesToNormalizedVector2();
        spawnDir = _transform.localToWorldMatrix * spawnDir;
        AbstractBullet spawned = null;
        spawned = Pool.Spawn(uberPos, spawnDir, _targetInterface, _parent);
        _currentInstances.Add(new InstanceData()
        {
            Parameter = fp,
            Instance = spawned as BeamBehaviour,
            OffsetAngle = spawnAngleDev,
        });
        // The damage modifier is set after the instance is recorded and before listeners hear
        // about the shot.
        spawned.SetDamageModifier(damageModifier);
        OnShotFired.Invoke();
    }
}
