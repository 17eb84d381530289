/*
 * Reports the owners of bullets that entered it since the last scan. Each Scan hands them out once
 * and empties the set.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletDetector : Scanner<TargetInterface>, IBulletAffector
{
    /// <summary>
    /// Returned whenever nothing was hit, and it is the same instance every time.
    /// </summary>
    protected static readonly List<TargetInterface> _empty = new List<TargetInterface>();

    /// <summary>
    /// A set, so an owner whose bullets enter several times appears once per scan.
    /// </summary>
    protected HashSet<TargetInterface> _itemsInRange = new HashSet<TargetInterface>();

    public void OnBulletEnter(AbstractBullet enteringBullet, Vector2 point)
    {
        _itemsInRange.Add(enteringBullet.Owner);
    }

    public void OnBulletExit(AbstractBullet exitingBullet)
    {
    }

    public void OnBulletStay(AbstractBullet stayingBullet)
    {
    }

    public bool IsActive()
    {
        return gameObject.activeInHierarchy;
    }

    public override List<TargetInterface> Scan()
    {
        if (_itemsInRange.Count == 0)
            return _empty;
        
        List<TargetInterface> result = new List<TargetInterface>(_itemsInRange);
        _itemsInRange.Clear();

        return result;
    }

    /// <summary>
    /// Discards hits recorded before the component was disabled.
    /// </summary>
    protected override void OnDisable()
    {
        _itemsInRange.Clear();
    }
}
