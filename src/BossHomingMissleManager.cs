/*
 * Fires one delayed strike at every target the scanner returns, each in its own coroutine. The
 * coroutine keeps an aiming marker on the target for PrefireDelay, spawns a fire effect and waits
 * PostEffectTime. It then spawns a bullet at this object, turned toward the marker's last
 * position, moves it there one frame later and spawns an explosion. _currentActive counts running
 * strikes so ShootWithCallback can invoke its callback once all have finished.
 */
using System.Collections;
using System.Collections.Generic;
using Belvaren.Systems;
using UnityEngine;

public class BossHomingMissleManager : MonoBehaviour
{
    public PlayerAwareScanner Scanner;
    public Transform AimingPrefab;
    public Transform FireEffectPrefab;
    public Transform ExplosionPrefab;
    public Transform BulletPrefab;

    List<TargetInterface> _targets;
    System.Action _callback;

    [Header("Prefire")]
    public float PrefireDelay = 1;
    public float PostEffectTime = 0.2f;

    int _currentActive = 0;
    public void ShootWithCallback(System.Action callback)
    {
        _callback = callback;
        Shoot();
        // The wait starts after Shoot, when each strike coroutine has already run to its first
        // yield and incremented the counter; with no targets the callback runs at once.
        StartCoroutine(WaitForAllDone());
    }

    IEnumerator WaitForAllDone()
    {
        while (_currentActive > 0)
        {
            yield return null;
        }

        _callback();
    }

    public void Shoot()
    {
        _targets = Scanner.Scan();
        if (_targets != null && _targets.Count > 0)
        {
            for (int i = 0; i < _targets.Count; i++)
            {
                StartCoroutine(ShootAtTarget(_targets[i]));
            }
        }
    }

    IEnumerator ShootAtTarget(TargetInterface target)
    {
        _currentActive++;
        Transform aimer = Utilities.Pool.Instance.Spawn(AimingPrefab, target.Position, Quaternion.identity);

        float startTime = Time.time;
        while (Time.time - startTime < PrefireDelay)
        {
            aimer.position = target.Position;
            yield return null;
        }

        Utilities.Pool.Instance.Spawn(FireEffectPrefab, target.Position, Quaternion.identity);
        yield return new WaitForSeconds(PostEffectTime);
        Utilities.Pool.Instance.Despawn(aimer);

        Transform bullet = Utilities.Pool.Instance.Spawn(BulletPrefab, transform.position, Quaternion.Euler(0, 0, ((Vector2)(aimer.position - transform.position)).ToAngleDegrees()));
        yield return null;

        bullet.position = aimer.position;
        Utilities.Pool.Instance.Spawn(ExplosionPrefab, aimer.position, Quaternion.identity);

        _currentActive--;
    }
}
