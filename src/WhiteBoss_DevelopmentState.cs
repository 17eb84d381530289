/*
 * Mine-laying state for the white boss. On enter a coroutine builds slot transforms on circles
 * around the boss (only once), shows a spawn effect at the slots, waits SpawnDelay, fills empty
 * slots with pooled gravity mines, and hides the effects after DeactivatePSDelay. Slots, effects
 * and mines are kept across entries and indexed in step, so later entries refill only the missing
 * mines. When the boss dies, the coroutine stops and every effect and mine returns to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class WhiteBoss_DevelopmentState : BossState
{
    [System.Serializable]
    public class MineCircle
    {
        public float Radius;
        public Transform Parent;
    }

    public GameObject SpawnParticleSystemPrefab;
    public GameObject GravityMinePrefab;
    public float StateDuration = 15f;
    public float SpawnDelay = 1f;
    public float DeactivatePSDelay = 0.5f;
    public float AngleOffset;
    public int MinesPerCircle = 3;

    [Header("Read-only")]
    [SerializeField] private float _stateStopwatch;
    [SerializeField] private List<Transform> _mineSlots = new List<Transform>();
    [SerializeField] private List<GameObject> _spawnedParticleSystems = new List<GameObject>();
    [SerializeField] private List<GameObject> _gravityMines = new List<GameObject>();

    public List<MineCircle> MineCircles = new List<MineCircle>();

    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);

        // HasListener stops repeated entries from subscribing twice. The listener removes itself
        // when the boss dies.
        if(!bossStateController.BossEnemyEntity.OnDied.HasListener(OnBossEnemyEntityDiedListener))
            bossStateController.BossEnemyEntity.OnDied.AddListener(OnBossEnemyEntityDiedListener);

        StartCoroutine(SpawnGravityMines());
    }

    public override void StateUpdate()
    {
        base.StateUpdate();

        _stateStopwatch += Time.deltaTime;

        if (_stateStopwatch >= StateDuration)
        {
            _stateStopwatch = 0f;
            _BossStateController.ChangeState(NextState);
        }
    }

    /// <summary>
    /// The circles are drawn around this state's own transform, while the slots are placed around
    /// the boss entity. The two match only when both share a position.
    /// </summary>
    private void OnDrawGizmos()
    {
        foreach(var mineCircle in MineCircles)
            Gizmos.DrawWireSphere(transform.position, mineCircle.Radius);
    }

    private IEnumerator SpawnGravityMines()
    {
        if(_mineSlots.Count == 0)
        {
            float spawnAngle = 360f / MinesPerCircle;
            for(int t = 0; t < MineCircles.Count; t++)
            {
                for (int i = 0; i < MinesPerCircle; i++)
                {
                    // Each circle is turned half a step from the previous one. With 3 mines per
                    // circle (120 degrees), circle 0 uses 0, 120 and 240 degrees, and circle 1
                    // uses 60, 180 and 300.
                    float currentAngle = ((t * 0.5f) + i) * spawnAngle * Mathf.Deg2Rad;

                    Vector3 spawnPos = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle)) * MineCircles[t].Radius;
                    spawnPos += _BossStateController.BossEnemyEntity.transform.position;
                    GameObject temp = new GameObject("MineSlot" + t + i);

                    temp.transform.position = spawnPos;
                    // Slots are parented under each circle's Parent, so they follow that transform
                    // rather than the boss.
                    temp.transform.parent = MineCircles[t].Parent;
                    _mineSlots.Add(temp.transform);
                }
            }
        }

        // Spawn particle systems
        if(_spawnedParticleSystems.Count == 0)
        {
            foreach (Transform mineSlot in _mineSlots)
            {
                Transform t = Pool.Instance.Spawn(SpawnParticleSystemPrefab.transform, mineSlot.position, Quaternion.identity, mineSlot);
                _spawnedParticleSystems.Add(t.gameObject);
            }
        }
        else
        {
            for(int i = 0; i < _gravityMines.Count; i++)
            {
                // On later entries an effect is shown only at slots whose mine object is inactive.
                // This relies on _gravityMines and _spawnedParticleSystems keeping the same slot
                // order.
                if (!_gravityMines[i].activeSelf)
                    _spawnedParticleSystems[i].SetActive(true);
            }
        }
        
        yield return new WaitForSeconds(SpawnDelay);

        // Spawn mines
        if (_gravityMines.Count == 0)
        {
            foreach (Transform mineSlot in _mineSlots)
            {
                Transform t = Pool.Instance.Spawn(GravityMinePrefab.transform, mineSlot.position, Quaternion.identity, mineSlot);
                // Passing true includes inactive children. OverridePreventNextSpawn is set on the
                // mine's loot effect only if it has one.
                var effect = t.GetComponentInChildren<Belvaren.Systems.TriggerEffect.EntityLootDropEffect>(true);
                if (effect != null)
                    effect.OverridePreventNextSpawn = true;

                _gravityMines.Add(t.gameObject);
            }
        }
        else
        {
            for (int i = 0; i < _mineSlots.Count; i++)
            {
                // A slot with at most one child counts as empty. The effect is parented to the
                // slot as well, so a slot that still holds its mine has at least two children.
                if (_mineSlots[i].childCount <= 1)
                {
                    Transform t = Pool.Instance.Spawn(GravityMinePrefab.transform, _mineSlots[i].position, Quaternion.identity, _mineSlots[i]);
                    var effect = t.GetComponentInChildren<Belvaren.Systems.TriggerEffect.EntityLootDropEffect>(true);
                    if (effect != null)
                        effect.OverridePreventNextSpawn = true;

                    // The new mine replaces the old entry at the same index, which keeps this list
                    // aligned with _mineSlots.
                    _gravityMines[i] = t.gameObject;
                }
            }
        }

        yield return new WaitForSeconds(DeactivatePSDelay);

        for (int i = 0; i < _spawnedParticleSystems.Count; i++)
            _spawnedParticleSystems[i].SetActive(false);
    }

    private void OnBossEnemyEntityDiedListener(StatSystem.DestroyableStatEntity destroyableStatEntity)
    {
        StopAllCoroutines();

        foreach (GameObject ob in _spawnedParticleSystems)
            Pool.Instance.Despawn(ob.transform);

        foreach (GameObject mine in _gravityMines)
            Pool.Instance.Despawn(mine.transform);

        _BossStateController.BossEnemyEntity.OnDied.RemoveListener(OnBossEnemyEntityDiedListener);
    }
}
