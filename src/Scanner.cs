/*
 * Base for components that report detected objects of type T. Subclasses fill the collection, Scan
 * returns its contents, and the collection is emptied whenever the component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class Scanner<T> : PoolSpawnedMonoBehaviour where T : UnityEngine.Component
{
    protected PoolObjectCollection<T> sm = new PoolObjectCollection<T>();
    
    public virtual List<T> Scan()
    {
        return sm.ToList();
    }

    protected virtual void OnDisable()
    {
        sm.Clear();
    }
}
