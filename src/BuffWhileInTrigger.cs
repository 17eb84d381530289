/*
 * Area buff: an entity whose collider enters this trigger receives the buff and loses it when the
 * collider leaves. Counts ensure that overlapping zones carrying the same buff ID grant the buff
 * only once per collider. A static table keyed by buff ID is shared by all enabled instances, and
 * each entry counts those instances and maps each collider to how many of them it is inside. The
 * instance's own _inside set keeps one instance from counting a collider twice. FixedUpdate polls
 * contact to catch exits the physics callbacks missed, and despawn or destruction releases
 * everything this instance still holds.
 */
using System.Collections.Generic;
using StatSystem;
using UnityEngine;
using Utilities;

public class BuffWhileInTrigger : PoolSpawnedMonoBehaviour
{
    public LayerMask EffectLayer;
    public BuffData BuffData;
    
    public StatSystem.Buff Buff
    {
        get
        {
            if (BuffData == null)
                return null;

            return BuffData.Data;
        }
    }
    
    [ContextMenu("Print My Inside Count")]
    public void PrintMyInsideCount()
    {
        BuffTriggerIntDict dict;
        if (_insideCount.TryGetValue(Buff.ID, out dict))
        {
            var rawDict = dict.Dict;
            foreach (var kvp in rawDict)
            {
                if (kvp.Key == null)
                {
                    Debug.Log($"Collider NULL count {kvp.Value}");
                }
                else
                {
                    Debug.Log($"Collider {kvp.Key.gameObject.name} count {kvp.Value}", kvp.Key.gameObject);
                }
            }
        }
        else
        {
            Debug.LogError($"No dictionary data with this buff \"{Buff.ID}\" on object {gameObject.name}",gameObject);
        }
    }

    private void Awake()
    {
        _myCollider = GetComponentInChildren<Collider2D>(true);
    }

    /// <summary>
    /// Count is the number of enabled instances using the buff ID; Dict maps a collider to the
    /// number of those instances it is inside.
    /// </summary>
    public class BuffTriggerIntDict
    {
        public int Count;
        public Dictionary<Collider2D, int> Dict;
    }

    protected override void OnEachEnable()
    {
        base.OnEachEnable();
        _didCallCleanup = false;
        // The first instance to enable for a buff ID creates the entry. The entry is removed when
        // its count returns to zero on cleanup, so a later enable starts a fresh dictionary.
        if (!_insideCount.ContainsKey(Buff.ID))
        {
            _insideCount.Add(Buff.ID, new BuffTriggerIntDict() {Count = 1, Dict = new Dictionary<Collider2D, int>()});
        }
        else
        {
            _insideCount[Buff.ID].Count++;
        }

        _ourDict = _insideCount[Buff.ID].Dict;
    }

    private static Dictionary<string, BuffTriggerIntDict> _insideCount =
        new Dictionary<string, BuffTriggerIntDict>();
    private Dictionary<Collider2D, int> _ourDict;

    private HashSet<Collider2D> _inside = new HashSet<Collider2D>();

    private bool _didCallCleanup = false;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        DestroyableStatEntity entity = collision.GetComponentInParent<DestroyableStatEntity>();
        if (entity!=null)
        {
            // Two zones A and B sharing a buff: entering A stores 1 and adds the buff, and
            // entering B raises the count to 2 without a second buff. Leaving A lowers the count
            // to 1, and leaving B removes the entry and the buff.
            if (_inside.Add(collision))
            {
                if (!_ourDict.ContainsKey(collision))
                {
                    _ourDict.Add(collision, 1);
                    entity.AddBuff(Buff,StatEntity.AddBuffCause.EnvironmentTrigger);
                }
                else
                {
                    _ourDict[collision]++;
                }
            }
        }
    }

    private Collider2D _myCollider;
    private void FixedUpdate()
    {
        // Iterates a copy because both the removal and OnTriggerExit2D change _inside during the
        // loop.
        var copy = new List<Collider2D>(_inside);
        foreach (var col in copy)
        {
            // Destroyed colliders are only dropped from this set; their shared count is not
            // touched here.
            if (col==null)
            {
                _inside.Remove(col);
            }
            else if (!_myCollider.IsTouching(col))
            {
                OnTriggerExit2D(col);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        DestroyableStatEntity entity = collider.GetComponentInParent<DestroyableStatEntity>();
        if (entity!=null)
        {
            if (_inside.Remove(collider))
            {
                int outValue = 0;
                if (_ourDict.TryGetValue(collider, out outValue))
                {
                    // When this is the last zone holding the collider, the entry is removed along
                    // with the buff, and a stored value of zero or less is logged as an error.
                    if (outValue <= 1)
                    {
                        _ourDict.Remove(collider);
                        entity.RemoveBuff(Buff);
                        if (outValue <= 0)
                        {
                            Debug.LogError($"Value <= 0? {outValue} for collider \"{collider.name}\"",collider);
                        }
                    }
                    else
                    {
                        _ourDict[collider]--;
                    }
                }
                else
                {
                    // A collider missing from the shared dictionary still has the buff removed.
                    entity.RemoveBuff(Buff);
                }
            }
        }
    }

    protected override void OnDespawnDisable()
    {
        // Set first so that OnDestroy does not run this cleanup a second time.
        _didCallCleanup = true;
        base.OnDespawnDisable();
        foreach (var colliderRemoval in _inside)
        {
            if (colliderRemoval==null)
            {
                _ourDict.Remove(colliderRemoval);
                continue;
            }
            int outValue = 0;
            if (_ourDict.TryGetValue(colliderRemoval, out outValue))
            {
                if (outValue <= 1)
                {
                    _ourDict.Remove(colliderRemoval);
                    //Badly should be a value obtainable from the collider 
                    var entity = colliderRemoval.GetComponentInParent<DestroyableStatEntity>();
                    if (entity != null)
                    {
                        // Dead entities are skipped when removing the buff.
                        if (entity.IsAlive) entity.RemoveBuff(Buff);
                    }
                    else
                    {
                        Debug.LogWarning($"\"Harmless\" Null error: collider on \"{colliderRemoval.name}\" was not null but entity not found");
                    }

                    if (outValue <= 0)
                    {
                        Debug.LogError($"Value <= 0? {outValue} for collider \"{colliderRemoval.name}\"",colliderRemoval);
                    }
                }
                else
                {
                    _ourDict[colliderRemoval]--;
                }
            }
            else
            {
                //Badly should be a value obtainable from the collider 
                var entity = colliderRemoval.GetComponentInParent<DestroyableStatEntity>();
                if (entity.IsAlive) entity.RemoveBuff(Buff);
            }
        }

        // Drops this instance from the per-buff count and deletes the shared entry when no
        // instances remain.
        if (_insideCount.ContainsKey(Buff.ID))
        {
            _insideCount[Buff.ID].Count--;
            if (_insideCount[Buff.ID].Count == 0)
            {
                _insideCount.Remove(Buff.ID);
            }
        }

        _inside.Clear();
    }

    private void OnDestroy()
    {
        // Destruction without a prior despawn still releases buffs and counts.
        if (!_didCallCleanup)
        {
            OnDespawnDisable();
        }
    }
}
